/*
 * Walks the unit along a stack of path edges, popping one at a time. It stops and completes as
 * soon as the target is dead or attackable, or when the path runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalFollowPathCheckingToAttack : Goal
{
	private Stack<PathEdge> _path;
	private PathEdge _edge;
	private BattleMapGameEntity _target;

	public GoalFollowPathCheckingToAttack init(Unit owner, Stack<PathEdge> path, BattleMapGameEntity target)
	{
		setOwner(owner);
		_path = path;
		_target = target;
		_edge = null;
		return this;
	}

	public override BattleMapGameEntity getTarget()
	{
		return _target;
	}

	public override void activate()
	{
		status = Status.active;
		_edge = null;
	}

	public override Status process(float dt)
	{
		activateIfInactive();

		// A null target means the path is followed to its end with no early stop.
		if (_target != null && (!_target.isAlive() || owner.canAttack(_target)))
		{
			owner.stop();
			status = Status.completed;
			return status;
		}

		if (_edge == null)
		{
			if (_path.Count == 0)
			{
				owner.stop();
				status = Status.completed;
				return status;
			}
			_edge = _path.Pop();
			owner.walkTowards(_edge.destination);
		}

		// A true result means the edge's destination was reached, so the next call pops the
		// following edge.
		if (owner.moveTowards(_edge.destination, dt))
		{
			_edge = null;
		}
		return status;
	}

	public override void terminate()
	{
		owner.stop();
	}

	public override void free()
	{
		if (_path != null)
		{
			_path.Clear();
			PoolSystem.stacksPool.free(_path);
		}
		_path = null;
		_edge = null;
		_target = null;
		owner = null;
		PoolSystem.GFPathCheckAttackPool.free(this);
	}
}
