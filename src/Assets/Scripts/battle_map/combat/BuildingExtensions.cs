using UnityEngine;

public static class BuildingExtensions
{
	/// <summary>
	/// Can the attacker, where it stands, attack the building with that combat range: the range is counted to the
	/// area the building blocks.
	/// </summary>
	public static bool isBuildingAttackable(Building building, CombatRangeBehavior combatRange, Unit attacker)
	{
		Point pivot = building.getBlockingPivotCell();
		return combatRange.isTargetAttackable(attacker.cell.x, attacker.cell.y, attacker.cellsCollW, attacker.cellsCollH,
			pivot.x, pivot.y, building.cellsCollW, building.cellsCollH);
	}
}
