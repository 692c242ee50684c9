using UnityEngine;

public class DetectUnitsDefenesArmyState : State
{
	private static DetectUnitsDefenesArmyState instance = new DetectUnitsDefenesArmyState();

	private DetectUnitsDefenesArmyState()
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
		DefenseArmy defenseArmy = (DefenseArmy)entity;
		if (defenseArmy.isDisabled())
		{
			defenseArmy.FSM.changeState(InactiveState.Instance);
			return;
		}
		defenseArmy.detectUnits();
		defenseArmy.targetUnits();
		BattleMapGameEntity target = defenseArmy.getTargetSys().getTarget();
		if (target != null)
		{
			defenseArmy.notifyUnitsToAttackTarget(target);
		}
	}

	public override void exit(BaseGameEntity entity)
	{
	}

	public override bool onMessage(BaseGameEntity agent, Telegram msg)
	{
		return false;
	}
}
