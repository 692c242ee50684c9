/*
 * Keeps a building's current target while it is alive and the sensor memory still counts it
 * attackable. Otherwise it switches to the closest attackable opponent, or clears the target when
 * there is none.
 */
using UnityEngine;

public class BuildingTargetingSystem : TargetingSystem
{
	public BuildingTargetingSystem(DefenseBuilding owner) : base(owner)
	{
	}

	public override void update()
	{
		if (currentTarget != null && currentTarget.isAlive() && owner.getSensorMem().isEntityAttacable(currentTarget))
		{
			return;
		}
		BattleMapGameEntity closest = closestAttackableOpponent();
		if (closest == null)
		{
			clearTarget();
		}
		else if (closest != currentTarget)
		{
			setTarget(closest, true);
		}
	}
}
