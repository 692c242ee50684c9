using UnityEngine;

/// <summary>
/// The weapon system of a defense: its one weapon shoots at the target of the defense.
/// </summary>
public class DefenseBuildingWeaponSystem : WeaponSystem
{
	public DefenseBuildingWeaponSystem(DefenseBuilding owner, double reactionTime, double aimAccuracy, double aimPersistance, DefenseBuildingWeapon weapon)
		: base(owner, reactionTime, aimAccuracy, aimPersistance, weapon)
	{
	}
}
