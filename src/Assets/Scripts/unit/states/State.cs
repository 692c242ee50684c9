/*
 * Contract for one state of an entity: enter, execute with elapsed dt, exit, and telegram
 * handling.
 */
using UnityEngine;

public abstract class State{
	public abstract void enter(BaseGameEntity entity);

	public abstract void execute(BaseGameEntity entity,float dt);

	public abstract void exit(BaseGameEntity entity);

	public abstract bool onMessage(BaseGameEntity agent,Telegram msg);
}
