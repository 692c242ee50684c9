/*
 * Enumerates object kinds stored in one byte, numbered 0 to 14 in declaration order.
 */
using UnityEngine;

public enum ObjectEnumerations : byte
{
    type_wall, 
    type_bot, 
    type_unused, 
    type_waypoint, 
    type_health, 
    type_spawn_point, 
    type_weapon_sword, 
    type_rail_gun, 
    type_rocket_launcher, 
    type_shotgun, 
    type_blaster, 
    type_obstacle, 
    type_sliding_door, 
    type_door_trigger,
    /// <summary>
    /// Adding members after this one keeps existing numbers; inserting earlier shifts them.
    /// </summary>
    type_weapon_arch
};
