/*
 * Gets the unit into attack range. Activation claims a tactical position near the target and asks
 * the path planner for a route, then waits for the planner's reply telegram. A ready path adds a
 * path-following subgoal that process then runs; no path fails the goal, and a cancelled search
 * returns it to inactive for another try. Terminating cancels a pending search.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalMoveCloseToTarget : GoalComposite
{
	private BattleMapGameEntity _target;
	private bool _waitingPath;

	public GoalMoveCloseToTarget init(Unit owner, BattleMapGameEntity target)
	{
		setOwner(owner);
		_target = target;
		_waitingPath = false;
		return this;
	}

	public override BattleMapGameEntity getTarget()
	{
		return _target;
	}

	public override void activate()
	{
		status = Status.active;
		removeAllSubgoals();
		_waitingPath = false;

		if (owner.canAttack(_target))
		{
			status = Status.completed;
			return;
		}

		Point position;
		// If the position can't be claimed or the request doesn't start, the goal fails at once
		// without waiting.
		if (!owner.claimTacticalPosition(_target, out position) || !owner.getPathPlanner().requestPathToPosition(position))
		{
			status = Status.failed;
			return;
		}
		_waitingPath = true;
	}

	public override Status process(float dt)
	{
		activateIfInactive();

		if (!_target.isAlive())
		{
			status = Status.completed;
			return status;
		}
		// This check covers waiting for the planner and a goal that already failed or completed
		// during activate.
		if (_waitingPath || status != Status.active)
		{
			return status;
		}

		status = processSubgoals(dt);
		if (status == Status.completed && !owner.canAttack(_target))
		{
			// a unit may have moved away meanwhile: look for a new position; a building can't
			status = _target is Unit ? Status.inactive : Status.failed;
		}
		return status;
	}

	public override bool handleMessage(Telegram msg)
	{
		if (!_waitingPath)
		{
			return base.handleMessage(msg);
		}

		// Each reply clears the waiting flag, which lets process run the subgoals.
		switch (msg.msg)
		{
			case MessageType.Msg_PathReady:
				_waitingPath = false;
				Stack<PathEdge> path = owner.getPathPlanner().getPath();
				addSubgoal(PoolSystem.GFPathCheckAttackPool.newObject().init(owner, path, _target));
				return true;

			case MessageType.Msg_NoPathAvailable:
				_waitingPath = false;
				status = Status.failed;
				return true;

			case MessageType.Msg_PathHasBeenCancelled:
				_waitingPath = false;
				status = Status.inactive;
				return true;
		}
		return false;
	}

	public override void terminate()
	{
		if (_waitingPath)
		{
			owner.getPathPlanner().cancelSearch();
			_waitingPath = false;
		}
		removeAllSubgoals();
	}

	public override void free()
	{
		_target = null;
		owner = null;
		PoolSystem.GMoveCloseToTargetPool.free(this);
	}
}
