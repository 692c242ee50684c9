using UnityEngine;

/// <summary>
/// Lets something run only a number of times per second of battle time: isReady() says when it is its turn.
/// With 0 updates per second it is always ready; with less than 0, never.
/// </summary>
public class Regulator
{
	private double _updatePeriod;
	private double _nextUpdateTime;
	private bool _readyAtStart;

	public Regulator(float numUpdatesPerSecond, bool readyAtStart = false)
	{
		if (numUpdatesPerSecond > 0)
		{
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
			_nextUpdateTime = now + _updatePeriod;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts counting again from now, as when it was created.
	/// </summary>
	public void reset()
	{
		if (_updatePeriod > 0)
		{
			_nextUpdateTime = _readyAtStart ? nowSec() : nowSec() + _updatePeriod;
		}
	}

	/// <summary>
	/// The next isReady() says yes.
	/// </summary>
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
