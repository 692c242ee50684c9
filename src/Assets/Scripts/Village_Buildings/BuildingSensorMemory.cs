/*
 * Sensor memory for a defense building. Each pass looks at every live, non-spawning unit of the
 * opposing team. Units that the combat range can detect from the building's blocking pivot cell
 * and footprint are recorded, together with whether they can be attacked.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingSensorMemory : SensorMemory
{
	private DefenseBuilding _defense;

	public BuildingSensorMemory(DefenseBuilding owner, CombatRangeBehavior combatRange) : base(owner, combatRange)
	{
		_defense = owner;
	}

	protected override void senseOpponents()
	{
		Point pivot = _defense.getBlockingPivotCell();
		IList<Unit> units = _defense.team.getOpponent().getUnits();
		for (int i = 0; i < units.Count; i++)
		{
			Unit unit = units[i];
			if (unit.isSpawning() || !unit.isAlive())
			{
				continue;
			}
			if (combatRange.isTargetDetectable(pivot, _defense.cellsCollW, _defense.cellsCollH, unit.cell, unit.cellsCollW, unit.cellsCollH))
			{
				sense(unit, combatRange.isTargetAttackable(_defense, unit));
			}
		}
	}
}
