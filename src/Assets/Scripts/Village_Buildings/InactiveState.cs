/*
 * Shared, do-nothing state for a disabled defense building. All callbacks are empty and messages
 * go unhandled, so the building stays idle until outside code changes its state.
 */
using UnityEngine;

public class InactiveState : State
{
	private static InactiveState instance = new InactiveState();

	private InactiveState()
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
	}

	public override void exit(BaseGameEntity entity)
	{
	}

	public override bool onMessage(BaseGameEntity agent, Telegram msg)
	{
		return false;
	}
}
