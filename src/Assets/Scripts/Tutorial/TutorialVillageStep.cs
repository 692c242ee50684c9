/*
 * Base class for the village tutorial steps. It holds the director found on the same object,
 * reveals named GUI objects, defers a step's start until a village scene is loaded, and runs
 * talks. startTalk shows the talk UI and calls nextText, which advances the director's text for
 * the event until setText reports no more lines. It then hides the UI and calls onTalkFinished,
 * which subclasses override to begin their next phase. init must run before any other member,
 * since _tutDir is used throughout.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialVillageStep : MonoBehaviour
{
	protected TutorialDirector _tutDir;
	protected List<GameObject> _objectsToEnableGUI;

	private string _eventName;
	private bool _talking;
	/// <summary>
	/// Time.time before which nextText ignores clicks, so a tap during a line's animation does not
	/// skip it.
	/// </summary>
	private float _clickableTime;
	private Battle _startWhenVillageLoaded;

	public virtual void init()
	{
		_tutDir = GetComponent<TutorialDirector>();
	}

	public void setGUIObjects(List<GameObject> objectsToEnableGUI)
	{
		_objectsToEnableGUI = objectsToEnableGUI;
	}

	public List<GameObject> getGUIObjects()
	{
		return _objectsToEnableGUI;
	}

	protected void showGUIObject(string objectName)
	{
		if (_objectsToEnableGUI == null)
		{
			return;
		}
		for (int i = 0; i < _objectsToEnableGUI.Count; i++)
		{
			// Every object whose name matches exactly is activated, not only the first.
			if (_objectsToEnableGUI[i].name.CompareTo(objectName) == 0)
			{
				_objectsToEnableGUI[i].SetActive(true);
			}
		}
	}

	// true while the village loads: start runs again once it is loaded
	protected bool waitForVillage(Battle start)
	{
		SceneManager sceneManager = Singleton<SceneManager>.Instance;
		if (!sceneManager.isLoadingScene() && sceneManager.isVillage())
		{
			return false;
		}
		_startWhenVillageLoaded = start;
		// Removing before adding keeps at most one subscription, however often this is called.
		// Only the latest start is kept.
		sceneManager.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		sceneManager.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		return true;
	}

	private void onBattleMapSceneWasLoaded()
	{
		// A load that is not the village keeps the subscription, so the step waits for the next
		// load.
		if (!Singleton<SceneManager>.Instance.isVillage())
		{
			return;
		}
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		// Runs the saved start through the planner with zero delay instead of calling it inside
		// the load handler.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0, new InvokeTimeFinish(_startWhenVillageLoaded), 0);
	}

	protected void startTalk(string eventName)
	{
		_eventName = eventName;
		_talking = true;
		_clickableTime = 0;

		_tutDir.showBackground(true);
		_tutDir.showOldGuyImage(true);
		_tutDir.showTextBox(true);
		_tutDir.showText(true);
		nextText();
	}

	public void nextText()
	{
		if (!_talking || Time.time < _clickableTime)
		{
			return;
		}

		// setText returns true while the event has another line to show. Each line sets a new
		// click lock equal to the text box's animation time. Example: animation 0.3 at Time.time
		// 10 means clicks are ignored until 10.3.
		if (_tutDir.setText(_eventName, 0, false))
		{
			_clickableTime = Time.time + _tutDir.getTextBox().getAnimationTime();
			return;
		}

		_talking = false;
		_tutDir.showText(false);
		_tutDir.showTextBox(false);
		_tutDir.showOldGuyImage(false);
		_tutDir.showBackground(false);
		onTalkFinished();
	}

	protected virtual void onTalkFinished()
	{
	}

	protected Vector3 getScreenPosition(BattleMapGameEntity entity)
	{
		return Camera.main.WorldToScreenPoint(entity.getCenter());
	}

	/// <summary>
	/// Unsubscribes so a destroyed step is not called back on the next scene load.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (Singleton<SceneManager>.Instance != null)
		{
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		}
	}
}
