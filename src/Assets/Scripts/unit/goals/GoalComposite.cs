/*
 * Keeps subgoals as a stack in a list, with the front at index 0; only the front one is processed
 * or gets messages, and removed subgoals are terminated then freed.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GoalComposite : Goal
{
	protected List<Goal> subgoals = new List<Goal>();

	// in front: it runs before the others
	public void addSubgoal(Goal goal)
	{
		subgoals.Insert(0, goal);
	}

	protected Status processSubgoals(float dt)
	{
		while (subgoals.Count > 0 && (subgoals[0].isComplete() || subgoals[0].hasFailed()))
		{
			removeFrontSubgoal();
		}

		if (subgoals.Count == 0)
		{
			return Status.completed;
		}

		Status subgoalStatus = subgoals[0].process(dt);
		// A finished front subgoal with others still queued keeps the composite active; those run
		// on later updates once the front is removed.
		if (subgoalStatus == Status.completed && subgoals.Count > 1)
		{
			return Status.active;
		}
		return subgoalStatus;
	}

	public void removeAllSubgoals()
	{
		while (subgoals.Count > 0)
		{
			removeFrontSubgoal();
		}
	}

	private void removeFrontSubgoal()
	{
		Goal front = subgoals[0];
		subgoals.RemoveAt(0);
		front.terminate();
		front.free();
	}

	public override bool handleMessage(Telegram msg)
	{
		return subgoals.Count > 0 && subgoals[0].handleMessage(msg);
	}
}
