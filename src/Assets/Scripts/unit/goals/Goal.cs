using UnityEngine;

/// <summary>
/// Something a unit wants to do. It is activated the first time it is processed, processed every update of the unit
/// until it is completed or fails, then terminated and given back to its pool (PoolSystem).
/// </summary>
public abstract class Goal
{
	public enum Status
	{
		active,
		inactive,
		completed,
		failed
	}

	protected Unit owner;
	protected Status status;

	protected void setOwner(Unit owner)
	{
		this.owner = owner;
		status = Status.inactive;
	}

	public abstract void activate();

	public abstract Status process(float dt);

	public abstract void terminate();

	/// <summary>
	/// Gives the goal back to its pool; it must not be used after.
	/// </summary>
	public abstract void free();

	public virtual bool handleMessage(Telegram msg)
	{
		return false;
	}

	/// <summary>
	/// The entity the goal is about, if any.
	/// </summary>
	public virtual BattleMapGameEntity getTarget()
	{
		return null;
	}

	public bool isComplete()
	{
		return status == Status.completed;
	}

	public bool hasFailed()
	{
		return status == Status.failed;
	}

	protected void activateIfInactive()
	{
		if (status == Status.inactive)
		{
			activate();
		}
	}
}
