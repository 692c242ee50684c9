/*
 * Shows the remaining time of the entity's TimePlanner as text at the middle top, and hides the
 * text when there is no planner or no time left. The check runs in init and again in LateUpdate
 * whenever the regulator is ready.
 */
using UnityEngine;
using TMPro;

public class BHUDTimePlan : BHUD
{
	private TextMeshProUGUI _timeText;
	private Regulator _regulator;
	private string _currentTimeStr;

	public override void init()
	{
		base.init();
		_timeText = transform.Find("TimeText").GetComponent<TextMeshProUGUI>();
		_currentTimeStr = string.Empty;
		_regulator = new Regulator(1f, true);

		setPositionInMiddleTop();

		checkTime();
	}

	private void LateUpdate()
	{
		if (_regulator != null && _regulator.isReady())
		{
			checkTime();
		}
	}

	private void checkTime()
	{
		TimePlanner planner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(_bmEntity.getID());
		if (planner == null || planner.remainingTotalTimeSec <= 0)
		{
			_timeText.enabled = false;
			return;
		}

		_timeText.enabled = true;
		string timeStr = TimeUtils.getTimeString(planner.remainingTotalTimeSec + 1);
		// Reassigns the TextMeshPro text only when the formatted string changes.
		if (timeStr != _currentTimeStr)
		{
			_currentTimeStr = timeStr;
			_timeText.text = timeStr;
		}
	}
}
