/*
 * Stores a timer's total length and its absolute completion time, and derives the remaining
 * seconds from GlobalTimePlanner.
 */
using UnityEngine;

public class BarHelper
{
	private double _totalTimeSec;
	private double _completeTimeSec;

	public BarHelper(double totalTimeSec, double completeTimeSec)
	{
		_totalTimeSec = totalTimeSec;
		_completeTimeSec = completeTimeSec;
	}

	public double getCompletedTimeSec()
	{
		return _completeTimeSec;
	}

	public double getTotalTimeSec()
	{
		return _totalTimeSec;
	}

	public double getRemainingTime()
	{
		double remaining = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(_completeTimeSec);
		// Negative remaining time is clamped to 0, so a finished timer reads as zero instead of
		// overdue.
		return remaining > 0 ? remaining : 0;
	}
}
