/*
 * Timed state in which a defense building keeps sensing units but neither targets nor attacks.
 * Each tick subtracts dt, and once the time runs out the building returns to the shared
 * detect-units state.
 */
using UnityEngine;

public class FreezeDefenseBuildingState : State
{
	/// <summary>
	/// Kept per instance, so each freeze needs a new object. Example: 2 s at a dt of 0.5 returns on
	/// the fourth tick.
	/// </summary>
	private float _remainingTime;

	public FreezeDefenseBuildingState(float time)
	{
		_remainingTime = time;
	}

	public override void enter(BaseGameEntity entity)
	{
	}

	public override void execute(BaseGameEntity entity, float dt)
	{
		DefenseBuilding defense = (DefenseBuilding)entity;
		defense.detectUnits();
		_remainingTime -= dt;
		if (_remainingTime <= 0)
		{
			defense.FSM.changeState(DetectUnitsDefenseBuildingState.Instance);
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
