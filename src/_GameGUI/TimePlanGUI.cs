/*
 * Shows one TimePlanner's remaining time as text between an optional prefix and suffix. The view
 * starts hidden. trackPlanner hooks updateGUI to the planner's onTimeChanged, then shows and
 * enables the view. unTrackPlanner unhooks it, then hides and disables the view.
 */
using UnityEngine;
using TMPro;

public class TimePlanGUI : MonoBehaviour
{
	public struct TextWrapper
	{
		public string	preText;
		public string	postText;

		public TextWrapper(string preText, string postText = null)
		{
			this.preText				= preText != null? preText : string.Empty;
			this.postText				= postText != null? postText : string.Empty;
		}

		public string getText(TimePlanner timePlanner)
		{
			return preText + TimeUtils	.getTimeString(timePlanner.remainingTotalTimeSec) + postText;
		}
	}

	private TextWrapper						textWrapper;

	private TextMeshProUGUI					timeText;

	private TimePlanner						timePlanner;

	void Awake()
	{
		Transform		trans		= transform;
		timeText					= trans.Search("TimeText").GetComponent<TextMeshProUGUI>();

		SwapVisibilityHelper.setVisibleRecursive(trans, false);
	}

	public void setTextWraper(TextWrapper textWrapper)
	{
		this.textWrapper			= textWrapper;
	}

	public void trackPlanner(TimePlanner timePlanner)
	{
		this.timePlanner			= timePlanner;				//Track the building of the current scene
		this.timePlanner					.onTimeChanged	= updateGUI;

		SwapVisibilityHelper			.setVisibleRecursive(transform, true);
		enabled											= true;
		// Paints at once so the text is current before the first change event arrives.
		updateGUI(timePlanner.remainingTotalTimeSec);
	}

	public void unTrackPlanner()
	{
		if (timePlanner != null)
			timePlanner									.onTimeChanged	-= updateGUI;
		timePlanner										= null;
		SwapVisibilityHelper											.setVisibleRecursive(transform, false);
		enabled											= false;
	}

	void updateGUI(double t)
	{
		// Reads the time from the tracked planner, so this needs trackPlanner to have run first.
		timeText										.text	= textWrapper.getText(timePlanner);
	}
}
