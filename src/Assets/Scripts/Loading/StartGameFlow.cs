/*
 * Runs game startup as a graph of loading tasks that is polled once per frame. prepareForLoad
 * builds the tasks and links each to the tasks it depends on. Update then moves every task through
 * start, completion and removal, raising start, completion and count events for listeners. When
 * the last task is removed, the component disables itself and reactivates the event system object.
 * A failed task halts the flow, and reload resets shared static state and reloads the logo scene
 * so the flow can run again.
 */
using UnityEngine;
using System.Collections;
using GarnoVik.Game;
using System.Collections.Generic;
using GarnoVik.Loading;
using System;

namespace GarnoVik.Loading
{
	public class StartGameFlow : Singleton<StartGameFlow>
	{
		public ClientAction clientAction;
		private short totalTasksToDoCount = 0;
		private short taskDoneCount = 0;
		/// <summary>
		/// Static flag, set by clearAndReload and cleared only when a flow finishes all of its
		/// tasks.
		/// </summary>
		public static bool reLoading;


		public GameObject logoAndLoadingScreenCamera;
		//EventSistem related with LogoAndLoadingScene
		public GameObject eventSystemGo;
		private bool reqCancel;
		private System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

		public event TaskChanged OnTaskCompleted;
		public event TaskChanged OnTaskStarted;
		public event TaskCountChanged OnTaskCountChanged;

		private IList<Task> tasks = new List<Task>(15);
		public bool _playTutorialIfNecesary = true;

		public delegate void TaskChanged(Task state);
		public delegate void TaskCountChanged(short tasksTodoCount, short tasksDoneCount);

		void Start()
		{
			prepareForLoad();
		}

		void prepareForLoad()
		{
			tasks.Clear();
			Task loadLanguageTask = new LoadLanguageCSVAssetsTask();//il
			Task getServerStatusTask = new GetServerStatusTask(loadLanguageTask);//g
			Task loadLoadingSceneTask = new LoadLoadingSceneTask();//l
			Task loginTask = null;
			// Without stored credentials, a sign-up task is placed between server status/loading
			// scene and login, so login waits for sign-up instead.
			if (Client.hasCredentials())
			{
				loginTask = new LoginTask(getServerStatusTask, loadLoadingSceneTask);//lo
			}
			else
			{
				Task signUpTask = new SignUpTask(getServerStatusTask, loadLoadingSceneTask);//s
				loginTask = new LoginTask(signUpTask);//lo
				tasks.Add(signUpTask);
			}
			Task downloadPlayerGSTask = new DownloadPlayerGSTask(loginTask);
			Task loadCSVAssetsTask = new LoadCSVAssetsTask(loadLoadingSceneTask);//ca
			Task loadAssetsTask = new LoadAssetsTask(loadCSVAssetsTask);//a
			Task loadScenesTask = new LoadScenesTask(loadAssetsTask);//ls
			Task loadPlayerGSTask = new LoadPlayerGSTask(downloadPlayerGSTask, loadScenesTask);//lp
			Task connectSocketTask = new ConnectSocketTask(loginTask, loadScenesTask);//c
			Task downLoadMovesTask = new DownLoadMovesTask(connectSocketTask, loadPlayerGSTask);
			Task updateNodeProps = new UpdateNodeProps(connectSocketTask, loadPlayerGSTask);
			Task checkPlayTutorialTask = new CheckPlayTutorialTask(downLoadMovesTask);
			Task unLoadLoadingSceneTask = new UnLoadLoadingSceneTask(updateNodeProps, downLoadMovesTask, loadPlayerGSTask, checkPlayTutorialTask);//ul

			tasks.Add(loadLanguageTask);
			tasks.Add(loadCSVAssetsTask);//ca
			tasks.Add(loadAssetsTask);//a
			tasks.Add(getServerStatusTask);//g
			tasks.Add(loadLoadingSceneTask);//l
			tasks.Add(loadScenesTask);//ls
			tasks.Add(downloadPlayerGSTask);//d
			tasks.Add(loadPlayerGSTask);//lp
			tasks.Add(unLoadLoadingSceneTask);//ul
			tasks.Add(loginTask);//lo
			tasks.Add(connectSocketTask);//c
			tasks.Add(downLoadMovesTask);//e
			tasks.Add(checkPlayTutorialTask);//cpt
			tasks.Add(updateNodeProps);

			taskDoneCount = 0;
			// With credentials 14 tasks are queued; without them the extra sign-up task makes 15,
			// which matches the list's initial capacity.
			totalTasksToDoCount = (short)tasks.Count;
			enabled = true;
		}

		void Update()
		{
			frameCount++;
			int iTask = tasks.Count;
			// Walking backwards lets RemoveAt drop the current task without shifting the indices
			// still to be visited, and the else-if chain advances each task at most one step per
			// frame.
			while (iTask-- > 0)
			{
				Task task = tasks[iTask];
				if (task.canExecute())
				{
					task.execute();
					if (OnTaskStarted != null) OnTaskStarted(task);
				}
				else if (task.isReadyToComplete())
				{
					task.executeComplete();
				}
				else if (task.isCompleted())
				{
					// The counter is raised before the events fire, so listeners already see the
					// new done count.
					bool finished = ++taskDoneCount >= totalTasksToDoCount;
					if (OnTaskCompleted != null) OnTaskCompleted(task);
					if (OnTaskCountChanged != null) OnTaskCountChanged(taskDoneCount, totalTasksToDoCount);
					tasks.RemoveAt(iTask);
					// Setting enabled to false stops Update from being called, which ends the
					// flow.
					if (finished)
					{
						reLoading = false;
						enabled = false;
						bool isEnabled = eventSystemGo.activeSelf;
						eventSystemGo.SetActive(true);
						UnityEngine.EventSystems.EventSystem.current.gameObject.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>().enabled = false;
					}
				}
				else if (task.isFail())
				{
					// This also cancels timeouts and download-progress trackers that tasks started
					// through this component, and break leaves the other tasks untouched this
					// frame.
					StopAllCoroutines();
					enabled = false;
					eventSystemGo.SetActive(true);
					break;
				}
			}
		}

		//Operations in running
		public void addTask(Task task)
		{
			// Tasks added during a run count toward the total; one appended mid-frame is first
			// visited on the next Update.
			tasks.Add(task);
			totalTasksToDoCount++;
		}

		public short getTotalTasksToDoCount()
		{
			return totalTasksToDoCount;
		}

		public short getTaskDoneCount()
		{
			return taskDoneCount;
		}

		private int frameCount;

		public void reload()
		{
			StartCoroutine(clearAndReload());
		}

		private IEnumerator clearAndReload()
		{
			// Static battle, pooling and ID state is reset before the logo scene is loaded again.
			reLoading = true;
			BattleController.BATTLE_STARTED = false;
			BattleMapGameEntity.resetListeners();
			PoolSystem.clear();
			AdminID.resetNextValidID();
			if (BattleBatchUpdate.Instance != null)
			{
				BattleBatchUpdate.Instance.clear();
			}
			Application.LoadLevel("Z.LogoScene");
			yield return null;
			// Destroying after one yield lets the coroutine finish on this object after the level
			// load was requested.
			Destroy(gameObject);
		}

		public void waitThenCallFunc(float waitSec, System.Action callFunc)
		{
			StartCoroutine(waitThenCallFuncCo(waitSec, callFunc));
		}

		public void waitFramesThenCallFunc(float waitFrames, System.Action callFunc)
		{
			StartCoroutine(waitFramesThenCallFuncCo(waitFrames, callFunc));
		}

		public IEnumerator waitThenCallFuncCo(float waitSec, System.Action callFunc)
		{
			yield return new WaitForSeconds(waitSec);
			callFunc();
		}

		public IEnumerator waitFramesThenCallFuncCo(float waitFrames, System.Action callFunc)
		{
			// waitFrames is a float, so 2.5 waits three frames (2.5, 1.5 and 0.5 are positive),
			// while zero or less calls callFunc right away.
			while (waitFrames-- > 0)
			{
				yield return null;
			}
			callFunc();
		}

		public void logoAndLoadingSceneCameraActive(bool active)
		{
			logoAndLoadingScreenCamera.SetActive(active);
		}
	}
}
