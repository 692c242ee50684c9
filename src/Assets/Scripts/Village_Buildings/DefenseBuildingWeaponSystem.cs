/*
 * Weapon system for defense buildings. It passes the reaction, accuracy and persistence settings
 * and its single building weapon straight to the base class, adding nothing.
 */
using UnityEngine;

public class DefenseBuildingWeaponSystem : WeaponSystem
{
	public DefenseBuildingWeaponSystem(DefenseBuilding owner, double reactionTime, double aimAccuracy, double aimPersistance, DefenseBuildingWeapon weapon)
		: base(owner, reactionTime, aimAccuracy, aimPersistance, weapon)
	{
	}
}
