/*
 * Defines one flag bit per side, from 2 to 256; all_sides combines all eight, giving 510.
 */
using UnityEngine;

public enum Side : short
{
    left_side = 0x0002,//2
    right_side = 0x0004,//4
    top_side = 0x0008,//8
    bottom_side = 0x0010,//16
    bottom_left_side = 0x0020,//32
    bottom_right_side = 0x0040,//64
    top_right_side = 0x0080,//128
    top_left_side = 0x0100,//256
    all_sides = 0x0002 | 0x0004 | 0x0008 | 0x0010
                         | 0x0020 | 0x0040 | 0x0080 | 0x0100
};
