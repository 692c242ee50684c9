/*
 * Holds one countdown that GlobalTimePlanner ticks once per elapsed second, with callbacks for
 * each tick and for completion.
 */
using UnityEngine;

public class TimePlanner
{
	public interface ITimePlannerComplete
	{
		void onTimeComplete();
	}

	public delegate void TimeChanged(double reamining);

	public TimePlanner.ITimePlannerComplete  timePlannerComplete;
	public TimeChanged				onTimeChanged;
	public TimeChanged				onTimeCompleted;
	public int						id;
	public double					totalTimeSec;
	public double					remainingTotalTimeSec;	//target
	public float					oneSecElapsedSec;
	public double					completeTimeSec;
	public bool						removeNextFrame;

	public TimePlanner(int id, double completeTimeSec, double totalTimeSec, TimePlanner.ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1)
	{
		// Remaining time is worked out from the global clock when the planner is built and
		// narrowed to float; totalTimeSec plays no part in it.
		remainingTotalTimeSec		= (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeSec);
		this.totalTimeSec			= totalTimeSec;
		this.timePlannerComplete	= timePlannerComplete;					//The current building completes
		this.oneSecElapsedSec		= oneSecElapsedSec;
		this.id						= id;
		this.completeTimeSec		= completeTimeSec;
	}

	public void setId(int newId)
	{
		id							= newId;
	}
}
