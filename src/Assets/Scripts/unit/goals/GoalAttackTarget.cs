/*
 * Drives a unit to attack one target. Activation aims the targeting system at it and, when out of
 * range, adds a move-close goal, with a path-following goal in front if a path was given.
 * Processing runs those subgoals, then shoots each update while in range; reaching the target or
 * losing range resets status to inactive so the next call re-plans. It completes when the target
 * dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalAttackTarget : GoalComposite
{
	private BattleMapGameEntity _target;
	private Stack<PathEdge> _pathToTarget;

	public GoalAttackTarget init(Unit owner, BattleMapGameEntity target, Stack<PathEdge> pathToTarget)
	{
		setOwner(owner);
		_target = target;
		_pathToTarget = pathToTarget;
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

		if (!_target.isAlive())
		{
			status = Status.completed;
			return;
		}

		owner.getTargetSys().setTarget(_target, _target is Unit);
		if (owner.canAttack(_target))
		{
			owner.stop();
			return;
		}

		addSubgoal(PoolSystem.GMoveCloseToTargetPool.newObject().init(owner, _target));
		if (_pathToTarget != null)
		{
			addSubgoal(PoolSystem.GFPathCheckAttackPool.newObject().init(owner, _pathToTarget, _target));
			// The subgoal now owns the path and frees it; clearing it here keeps free from pooling
			// it twice and keeps a later activation from reusing it.
			_pathToTarget = null;
		}
	}

	public override Status process(float dt)
	{
		activateIfInactive();

		if (!_target.isAlive())
		{
			status = Status.completed;
			return status;
		}

		if (subgoals.Count > 0)
		{
			status = processSubgoals(dt);
			if (status == Status.completed)
			{
				// close to the target: attack it from the next update
				status = Status.inactive;
			}
			return status;
		}

		if (!owner.canAttack(_target))
		{
			status = Status.inactive;
			return status;
		}

		owner.getWeaponSys().takeAimAndShoot();
		return status;
	}

	public override void terminate()
	{
		removeAllSubgoals();
		owner.releaseTacticalPosition();
		owner.stop();
	}

	public override void free()
	{
		if (_pathToTarget != null)
		{
			_pathToTarget.Clear();
			PoolSystem.stacksPool.free(_pathToTarget);
		}
		_pathToTarget = null;
		_target = null;
		owner = null;
		PoolSystem.GAttackTargetPool.free(this);
	}
}
