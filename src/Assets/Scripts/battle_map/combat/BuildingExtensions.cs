/*
 * Decides whether a unit can attack a building by passing the unit's cell and collision size,
 * together with the building's blocking pivot cell and collision size, to the combat range
 * behavior.
 */
using UnityEngine;

public static class BuildingExtensions
{
	public static bool isBuildingAttackable(Building building, CombatRangeBehavior combatRange, Unit attacker)
	{
		Point pivot = building.getBlockingPivotCell();
		return combatRange.isTargetAttackable(attacker.cell.x, attacker.cell.y, attacker.cellsCollW, attacker.cellsCollH,
			pivot.x, pivot.y, building.cellsCollW, building.cellsCollH);
	}
}
