using UnityEngine;

/// <summary>
/// A state of a unit's state machine: entered once, executed each update, exited once,
/// and asked first for the messages the unit receives.
/// </summary>
public abstract class UnitState{
	public abstract void enter(Unit entity);

	public abstract void execute(Unit entity,float dt);

	public abstract void exit(Unit entity);

	public abstract bool onMessage(Unit agent,Telegram msg);
}
