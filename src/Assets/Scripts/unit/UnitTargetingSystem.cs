/*
 * Each update drops a dead target and keeps any current unit target. Otherwise it switches to the
 * nearest living unit among recently sensed opponents, so a building target gives way once an
 * enemy unit is sensed.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitTargetingSystem : TargetingSystem
{
	public UnitTargetingSystem(Unit owner) : base(owner)
	{
	}

	public override void update()
	{
		if (currentTarget != null && !currentTarget.isAlive())
		{
			clearTarget();
		}
		if (currentTarget is Unit)
		{
			return;
		}

		Unit closest = closestDetectedOpponentUnit();
		if (closest != null)
		{
			setTarget(closest, true);
		}
	}

	private Unit closestDetectedOpponentUnit()
	{
		IList<BattleMapGameEntity> sensed = owner.getSensorMem().getListOfRecentlySensedOpponents();
		Unit closest = null;
		int closestDistSq = int.MaxValue;
		for (int i = 0; i < sensed.Count; i++)
		{
			Unit unit = sensed[i] as Unit;
			if (unit == null || !unit.isAlive())
			{
				continue;
			}
			// Squared cell distance is enough for comparing; on a tie the first unit found is
			// kept.
			int distSq = owner.cell.distSq(unit.cell);
			if (distSq < closestDistSq)
			{
				closest = unit;
				closestDistSq = distSq;
			}
		}
		return closest;
	}
}
