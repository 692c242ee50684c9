/*
 * Feeds the base sensor memory with the opposing team's units and buildings that the owner can
 * currently detect, skipping dead or still-spawning units.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitSensorMemory : SensorMemory
{
	private Unit _unit;

	public UnitSensorMemory(Unit owner, CombatRangeBehavior combatRange) : base(owner, combatRange)
	{
		_unit = owner;
	}

	protected override void senseOpponents()
	{
		Team opponents = _unit.team.getOpponent();

		IList<Unit> units = opponents.getUnits();
		for (int i = 0; i < units.Count; i++)
		{
			Unit unit = units[i];
			if (unit.isSpawning() || !unit.isAlive())
			{
				continue;
			}
			// Detection compares both footprints in cells; a detected unit that is out of attack
			// range is still sensed, with the attackable flag false.
			if (combatRange.isTargetDetectable(_unit.cell, _unit.cellsCollW, _unit.cellsCollH, unit.cell, unit.cellsCollW, unit.cellsCollH))
			{
				sense(unit, combatRange.isTargetAttackable(_unit, unit));
			}
		}

		IList<Building> buildings = opponents.getBuildings();
		for (int i = 0; i < buildings.Count; i++)
		{
			Building building = buildings[i];
			if (building.isAlive() && building.isDetectable() && BuildingExtensions.isBuildingAttackable(building, combatRange, _unit))
			{
				sense(building, true);
			}
		}
	}
}
