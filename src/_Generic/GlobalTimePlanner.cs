/*
 * Keeps a game clock in seconds since the Unix epoch and counts down registered TimePlanners.
 * Awake seeds the clock from the device's UTC time, and startWithServerTimeSec can later replace
 * the base. Each Update takes the current time as that base plus Unity's Time.time and adds the
 * frame's delta to the battle clock. For each planner it fires change callbacks once per elapsed
 * second and completion callbacks when the remaining time reaches zero. Planners are removed by
 * flagging removeNextFrame, and the list is pruned during Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GlobalTimePlanner : SingletonEntity<GlobalTimePlanner>
{
	public delegate void			TimeSetup(double serverTime);

	public event TimeSetup			OnTimeSetup;

	IList<TimePlanner> 				timePlanners;

	double							serverTimeSec;
	double							serverTimeOnStart;
	float							prevTime;

	public float					battleDtAccumulated;
	public float					battleDt;
	float							battleTimeScale;
	public double					battleTimeSec;

	float							elapsedSinceStartup;

	double							serverTime2;

	void Awake()
	{
		//Tiempo del usuario en segundos desde 1/1/1970
		startWithServerTimeSec(DateTime.UtcNow.ToUniversalTime().Subtract(
			new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
		timePlanners				= new List<TimePlanner>();
		battleTimeScale				= 1.0f;
	}

	public void startWithServerTimeSec(double serverTimeSec)
	{
		float t						= Time.time;
		// Stores the base so that base plus Time.time equals the given time now. Example: server
		// time 1000 at Time.time 12 stores 988, so an Update three seconds later makes nowSec read
		// 1003.
		serverTimeOnStart			= serverTimeSec - t;
		this.serverTimeSec			= serverTimeOnStart + t;

		if (OnTimeSetup != null)
		{
			OnTimeSetup(serverTimeSec);
		}
	}

	/// <summary>
	/// Argument order differs: TimePlanner's constructor takes completeTimeSec before totalTimeSec.
	/// </summary>
	public TimePlanner createAndRegisterTimePlanner(int id, double totalTimeSec, double completeTimeSec, TimePlanner.ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1)
	{
		TimePlanner newPlanner		= new TimePlanner(id, completeTimeSec, totalTimeSec, timePlannerComplete, oneSecElapsedSec);
		timePlanners				.Add(newPlanner);
		return newPlanner;
	}

	public TimePlanner createAndRegisterTimePlanerNow(int id, double totalTimeSec, TimePlanner.ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1)
	{
		// Completion time is now plus the duration.
		return createAndRegisterTimePlanner(id, totalTimeSec, nowSec() + totalTimeSec, timePlannerComplete, oneSecElapsedSec);
	}

	public TimePlanner findTimePlanner(int id)
	{
		TimePlanner					timePlanner		= null;
		for (int i = 0; i < timePlanners.Count; ++i)
		{
			if (timePlanners[i].id == id)
			{
				timePlanner							= timePlanners[i];
				break;
			}
		}
		return timePlanner;
	}

	/// <summary>
	/// Desactiva el TimePlanner. No regresa falso si no lo encuentra porque el objeto TimePlanner ya puede contener el id
	/// </summary>
	public bool unRegisterPlanner(TimePlanner planner)
	{
		planner							.removeNextFrame = true;
		return true;
	}

	/// <summary>
	/// Flags only the first planner with the id and returns false when none matches.
	/// </summary>
	public bool unRegisterPlanner(int id)
	{
		if (timePlanners == null)
		{
			return true;
		}
		for (int i = 0; i < timePlanners.Count; ++i)
		{
			if (timePlanners[i].id == id)
			{
				timePlanners[i].removeNextFrame		= true;
				return true;
			}
		}
		return false;
	}


	public void Update()
	{
		serverTime2					= serverTimeOnStart + Time.time;
		float time					= Time.time;
		float dt					= time - prevTime;
		prevTime					= time;
		serverTimeSec				= serverTimeOnStart + time;

		int i						= timePlanners.Count;
		battleDt					= dt;
		battleDtAccumulated			+= battleDt;
		battleTimeSec				= battleDtAccumulated;
		// Walks backwards so RemoveAt does not shift planners not yet visited; a planner already
		// flagged, by unRegisterPlanner or on completion, is removed here without ticking.
		while(i-- > 0)
		{
			TimePlanner planner			= timePlanners[i];
			if (!planner.removeNextFrame)
			{
				planner.oneSecElapsedSec	-= dt;

				bool elapsed			= planner.oneSecElapsedSec <= 0;
				if (elapsed)
				{
					// extra is one second plus any overshoot. Example: oneSecElapsedSec 0.1 and dt
					// 0.3 give -0.2, so 1.2 seconds come off the remaining time and the counter
					// restarts at 1.
					float extra				= 1.0f - planner.oneSecElapsedSec;
					planner.remainingTotalTimeSec		-= extra;	//lo que se paso
					planner.oneSecElapsedSec			= 1;

					if (planner.onTimeChanged != null)
					{
						planner.onTimeChanged(planner.remainingTotalTimeSec);
					}
					// Completion runs the interface callback, then the delegate, then flags the
					// planner, which the check below removes in this same pass.
					if (planner.remainingTotalTimeSec <= 0)
					{
						if (planner.timePlannerComplete != null)
						{
							planner.timePlannerComplete.onTimeComplete();
						}
						if (planner.onTimeCompleted != null)
						{
							planner.onTimeCompleted(planner.remainingTotalTimeSec);
						}
						planner.removeNextFrame	= true;
					}
				}
			}
			if (planner.removeNextFrame)
			{
				timePlanners				.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Strictly greater, so at exactly the completion time the task is not yet complete.
	/// </summary>
	public bool isComplete(double completeTimeSec)
	{
		return nowSec() > completeTimeSec;
	}

	public int remainingTimeSec(int completeTimeSec)
	{
		// Truncates the current time to int before subtracting.
		return completeTimeSec - (int)nowSec();
	}

	public double remainingTimeSec(double completeTimeSec)
	{
		return completeTimeSec - nowSec();
	}

	public double nowSec()
	{
		return serverTimeSec;
	}

	public double battleNowSec()
	{
		return battleTimeSec;
	}

	public void setBattleTimeScale(float newTimeScale)
	{
		battleTimeScale				= newTimeScale;
	}

	public void resetBattleTime()
	{
		battleTimeSec				= 0;
		battleDtAccumulated			= 0.0f;
	}

	/// <summary>
	/// Swaps one frame's delta in the battle total. Example: accumulated 10.0 with prevDt 0.02 and
	/// afterDt 0.04 gives 10.02.
	/// </summary>
	public void battleDtChanged(float prevDt, float afterDt)
	{
		battleDtAccumulated			-= prevDt;
		battleDtAccumulated			+= afterDt;
		battleDt					= afterDt;
		battleTimeSec				= battleDtAccumulated;
	}

	/// <summary>
	/// Re-runs Awake, which reseeds the clock from device time and replaces the planner list with
	/// an empty one.
	/// </summary>
	public void onGameClose()
	{
		Awake();
	}
}
