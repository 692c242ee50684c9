using UnityEngine;

/// <summary>
/// A state of a state machine that drives any game entity: entered once, executed each update, exited once,
/// and asked first for the messages its entity receives.
/// </summary>
public abstract class State{
	public abstract void enter(BaseGameEntity entity);

	public abstract void execute(BaseGameEntity entity,float dt);

	public abstract void exit(BaseGameEntity entity);

	public abstract bool onMessage(BaseGameEntity agent,Telegram msg);
}
