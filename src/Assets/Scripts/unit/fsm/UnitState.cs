/*
 * A unit state-machine state handles enter, per-tick execute, exit and telegrams.
 */
using UnityEngine;

public abstract class UnitState{
	public abstract void enter(Unit entity);

	public abstract void execute(Unit entity,float dt);

	public abstract void exit(Unit entity);

	public abstract bool onMessage(Unit agent,Telegram msg);
}
