/*
 * Stops the unit and completes once the given time has elapsed, counting down by each tick's dt;
 * each activation restarts the countdown.
 */
using UnityEngine;

public class GoalWait : Goal
{
	private float _waitTime;
	private float _remainingTime;

	public GoalWait init(Unit owner, float waitTime)
	{
		setOwner(owner);
		_waitTime = waitTime;
		return this;
	}

	public override void activate()
	{
		status = Status.active;
		_remainingTime = _waitTime;
		owner.stop();
	}

	public override Status process(float dt)
	{
		activateIfInactive();
		_remainingTime -= dt;
		// A zero wait completes on the first process call.
		if (_remainingTime <= 0)
		{
			status = Status.completed;
		}
		return status;
	}

	public override void terminate()
	{
	}

	public override void free()
	{
		owner = null;
		PoolSystem.GoalWaitPool.free(this);
	}
}
