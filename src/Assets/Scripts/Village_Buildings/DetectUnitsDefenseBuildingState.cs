/*
 * Shared, stateless state in which a defense building detects units, picks a target and attacks it
 * on every tick. It switches to InactiveState as soon as the building is disabled. Subclasses
 * change only what attack does.
 */
using UnityEngine;

public class DetectUnitsDefenseBuildingState : State
{
	private static DetectUnitsDefenseBuildingState instance = new DetectUnitsDefenseBuildingState();

	protected DetectUnitsDefenseBuildingState()
	{
	}

	public static State Instance
	{
		get
		{
			return instance;
		}
	}

	public override void enter(BaseGameEntity entity)
	{
	}

	public override void execute(BaseGameEntity entity, float dt)
	{
		DefenseBuilding defense = (DefenseBuilding)entity;
		// This state has no way back from InactiveState; a disabled building stays there until
		// something else changes the state.
		if (defense.isDisabled())
		{
			defense.FSM.changeState(InactiveState.Instance);
			return;
		}
		// Detection runs before targeting, so targeting sees this tick's sensor data.
		defense.detectUnits();
		defense.targetUnits();
		BattleMapGameEntity target = defense.getTargetSys().getTarget();
		if (target != null)
		{
			attack(defense, target);
		}
	}

	protected virtual void attack(DefenseBuilding defense, BattleMapGameEntity target)
	{
		defense.attackUnit();
	}

	public override void exit(BaseGameEntity entity)
	{
	}

	public override bool onMessage(BaseGameEntity agent, Telegram msg)
	{
		return false;
	}
}
