using UnityEngine;

/**
 * Information about a specific Point in the NodeNodeIndexMapping
 */
public class PointProperties
{
    public const byte STATE_EMPTY = 0;
    public const byte STATE_CLAIMED = 1;
    public const byte STATE_OCCUPIED = 2;

    public byte state;
    public bool wallPoint;
    public Building wall;
}
