/*
 * Rate limiter on the battle clock: isReady is true at most once per period, always when the rate
 * is 0 and never when it is negative.
 */
using UnityEngine;

public class Regulator
{
	private double _updatePeriod;
	private double _nextUpdateTime;
	private bool _readyAtStart;

	public Regulator(float numUpdatesPerSecond, bool readyAtStart = false)
	{
		if (numUpdatesPerSecond > 0)
		{
			// 4 updates per second give a 0.25 s period.
			_updatePeriod = 1.0 / numUpdatesPerSecond;
		}
		else if (numUpdatesPerSecond == 0)
		{
			_updatePeriod = 0;
		}
		else
		{
			_updatePeriod = -1;
		}
		_readyAtStart = readyAtStart;
		reset();
	}

	public bool isReady()
	{
		if (_updatePeriod == 0)
		{
			return true;
		}
		if (_updatePeriod < 0)
		{
			return false;
		}

		double now = nowSec();
		if (now >= _nextUpdateTime)
		{
			// Counts from now, not from the missed time, so late checks don't catch up.
			_nextUpdateTime = now + _updatePeriod;
			return true;
		}
		return false;
	}

	public void reset()
	{
		if (_updatePeriod > 0)
		{
			_nextUpdateTime = _readyAtStart ? nowSec() : nowSec() + _updatePeriod;
		}
	}

	public void setReady()
	{
		if (_updatePeriod > 0)
		{
			_nextUpdateTime = nowSec();
		}
	}

	private double nowSec()
	{
		return SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec();
	}
}
