/*
 * Drives a loading screen's fill bar from events raised by a StartGameFlow object found by name.
 * Tracking begins when the LoadLoadScene task completes. After that, each change in the done-task
 * count sets the bar to the share of the remaining tasks that are done, and each running task's
 * own progress adds a tenth of its value on top.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace GarnoVik.Loading
{
	public class LoadingStatus : MonoBehaviour
	{
		private StartGameFlow startGameFlow;
		private TextMeshProUGUI statusText;
		private Image _bar;

		private const short START_TRACKING_AT_TASK = 2;
		private const short FINISH_TRACKING_AT_TASK = 9;

		private float progress = 0;
		private int startTask;
		private int totalTaskCount;

		private void Awake()
		{
			startGameFlow = GameObject.Find("StartGameFlow").GetComponent<StartGameFlow>();
			startGameFlow.OnTaskStarted += onTaskStarted;
			startGameFlow.OnTaskCompleted += onTaskCompleted;

			statusText = GameObject.Find("StatusText").GetComponent<TextMeshProUGUI>();
			statusText.text = "Loading";
			_bar = GameObject.Find("FillBar").GetComponent<Image>();
			_bar.fillAmount = 0;

			GameObject.Find("VersionText").GetComponent<TextMeshProUGUI>().text = "v" + "0.0.6";
		}

		private void loadingProgress(short tasksDone, short tasksTodo)
		{
			// Example: startTask 3 and 15 total tasks give totalTaskCount 15-3-4 = 8, so 5 tasks
			// done gives (5-3)/8 = 0.25.
			progress = (float)(tasksDone - startTask)/totalTaskCount;
			_bar.fillAmount = progress;
		}

		private void onTaskStarted(Task task)
		{
			// startTask is still 0 until LoadLoadScene completes, so tasks started earlier are not
			// followed.
			if (startTask == 0) {return;}

			task.OnTaskProgressChanged += onTaskProgressChanged;
		}

		private void onTaskCompleted(Task task)
		{
			// Mirrors the condition in onTaskStarted, so only handlers that were added get
			// removed.
			if (startTask != 0)
			{
				task.OnTaskProgressChanged -= onTaskProgressChanged;
			}

			if (task.id == TaskState.LoadLoadScene)
			{
				startGameFlow.OnTaskCountChanged += loadingProgress;
				startTask = startGameFlow.getTaskDoneCount();
				totalTaskCount = startGameFlow.getTotalTasksToDoCount() - startTask - 4; // skiping some tasks at the end
			}
		}

		private void onTaskProgressChanged(float taskProgress)
		{
			// Example: progress 0.25 with a task at 0.5 shows 0.25 + 0.05 = 0.3.
			float combinedProgress = progress + taskProgress / 10;
			_bar.fillAmount = combinedProgress;
		}

		private void OnDestroy()
		{
			startGameFlow.OnTaskCountChanged -= loadingProgress;
			startGameFlow.OnTaskStarted -= onTaskStarted;
			startGameFlow.OnTaskCompleted -= onTaskCompleted;
		}
	}
}
