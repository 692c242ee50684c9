/*
 * Base for pooled unit goals: setOwner resets status to inactive, and process implementations call
 * activateIfInactive so activation happens lazily; free returns the object to its pool.
 */
using UnityEngine;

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

	// back to its pool: not to be used after
	public abstract void free();

	public virtual bool handleMessage(Telegram msg)
	{
		return false;
	}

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

	/// <summary>
	/// Also reactivates a goal that a subclass set back to inactive, which is how goals re-plan.
	/// </summary>
	protected void activateIfInactive()
	{
		if (status == Status.inactive)
		{
			activate();
		}
	}
}
