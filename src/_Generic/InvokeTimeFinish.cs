/*
 * Keeps a Battle callback and calls it when its time is complete.
 */
using UnityEngine;

public class InvokeTimeFinish : TimePlanner.ITimePlannerComplete
{
	private Battle _callback;

	public InvokeTimeFinish(Battle callback)
	{
		_callback					= callback;
	}

	public void onTimeComplete()
	{
		_callback();
	}
}
