/*
 * Per-entity state machine for selection, placement, upgrade and removal. Upgrade and removal each
 * start one GlobalTimePlanner timer with a BarHelper. When that timer fires, the matching finish
 * method runs, which clears the flag, stops the timer and notifies the
 * BuildingControllerListeners. The continue* methods take an absolute completion time, so stored
 * progress can resume, while the start* methods compute that time from now. Starting a new timer
 * always cancels the previous one, so at most one planner is registered at a time.
 */
using UnityEngine;
using System.Collections;

public class BattleMapEntityController : MonoBehaviour
{
	private BuildingControllerListeners _listeners = new BuildingControllerListeners();
	private BattleMapGameEntity _battleMapEntity;
	private BarHelper _barHelper;
	private TimePlanner _timePlanner;
	private RangeController _attackRange;

	private bool _preCreating;
	private bool _creating;
	private bool _upgrading;
	private bool _removing;
	private bool _selected;

	// a pooled entity comes back clean
	public void init()
	{
		_battleMapEntity = GetComponent<BattleMapGameEntity>();
		stopTimer();
		_preCreating = false;
		_creating = false;
		_upgrading = false;
		_removing = false;
		_selected = false;
	}

	public BuildingControllerListeners getListeners()
	{
		return _listeners;
	}

	public BattleMapGameEntity getBattleMapGameEntity()
	{
		// The component is looked up lazily, so the model-based methods also work before init has
		// run.
		if (_battleMapEntity == null)
		{
			_battleMapEntity = GetComponent<BattleMapGameEntity>();
		}
		return _battleMapEntity;
	}

	#region selection
	public bool isSelected()
	{
		return _selected;
	}

	public void setSelected(bool selected, float delay)
	{
		// A pending delayed call is not cancelled by a later immediate one, so the delayed value
		// is applied last.
		if (delay > 0f)
		{
			StartCoroutine(setSelectedAfter(selected, delay));
			return;
		}
		select(selected);
	}

	private IEnumerator setSelectedAfter(bool selected, float delay)
	{
		yield return new WaitForSeconds(delay);
		select(selected);
	}

	private void select(bool selected)
	{
		// An unchanged value returns early, so listeners and the range view are not notified
		// twice.
		if (selected == _selected)
		{
			return;
		}

		if (selected)
		{
			// Selecting stores whatever notifySelected returns, so selection can end up false.
			// Deselecting always succeeds.
			_selected = _listeners.notifySelected(true);
		}
		else
		{
			_selected = false;
			_listeners.notifySelected(false);
		}

		if (_attackRange != null)
		{
			_attackRange.show(_selected);
		}
	}
	#endregion

	#region states
	public bool isPreCreating()
	{
		return _preCreating;
	}

	public void setPreCreating(bool preCreating)
	{
		_preCreating = preCreating;
	}

	// a building being created is upgrading too
	public bool isCreating()
	{
		return _creating;
	}

	public bool isUpgrading()
	{
		return _upgrading;
	}

	public bool isRemoving()
	{
		return _removing;
	}

	public BarHelper getBarHelper()
	{
		return _barHelper;
	}
	#endregion

	#region upgrade
	public void startUpgrade()
	{
		ICommonModel model = getBattleMapGameEntity().getCommonModel();
		double now = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
		// The target is the next level. For example, a level 3 building that takes 600 s for level
		// 4, started at now = 1000, completes at 1600.
		continueToUpgrade(now + model.getTotalUpgradeInSec(model.getLevel() + 1), false);
	}

	public void continueToUpgrade(double completeTimeSec, bool isNew)
	{
		ICommonModel model = getBattleMapGameEntity().getCommonModel();
		// A new building is timed at its current level, and an upgrade at the next one. This
		// matches the level that startUpgrade used for the completion time.
		int level = isNew ? model.getLevel() : model.getLevel() + 1;

		_upgrading = true;
		_creating = isNew;
		startTimer(model.getTotalUpgradeInSec(level), completeTimeSec, onUpgradeTimeComplete);

		_listeners.notifyStartUpgrade();
	}

	public void setUpgrading(bool upgrading)
	{
		if (upgrading)
		{
			startUpgrade();
		}
		else
		{
			finishUpgrade(true);
		}
	}

	// a cancelled creation stays creating: its entity goes away
	public void finishUpgrade(bool ok)
	{
		// The guard makes a second finish a no-op, such as a timer firing after a manual finish.
		if (!_upgrading)
		{
			return;
		}

		_upgrading = false;
		if (ok)
		{
			_creating = false;
		}
		// The timer is stopped before notifying, so listeners see getBarHelper return null.
		stopTimer();

		_listeners.notifyFinishUpgrade(ok);
	}

	private void onUpgradeTimeComplete()
	{
		finishUpgrade(true);
	}
	#endregion

	#region remove
	public void startRemove()
	{
		ICommonModel model = getBattleMapGameEntity().getCommonModel();
		double now = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
		continueToRemove(now + model.getTotalRemoveInSec());
	}

	public void continueToRemove(double completeTimeSec)
	{
		ICommonModel model = getBattleMapGameEntity().getCommonModel();

		_removing = true;
		startTimer(model.getTotalRemoveInSec(), completeTimeSec, onRemoveTimeComplete);

		_listeners.notifyStartRemove();
	}

	public void finishRemove(bool ok = true)
	{
		if (!_removing)
		{
			return;
		}

		_removing = false;
		stopTimer();
		if (ok)
		{
			// A successful removal deselects first, so selection listeners run while the entity is
			// still on the map.
			select(false);
		}

		_listeners.notifyFinishRemove();

		if (ok)
		{
			BattleMapGameEntity entity = getBattleMapGameEntity();
			// The entity leaves the map only after the finish notification has been sent.
			entity.battleMap.removeEntity(entity);
		}
	}

	private void onRemoveTimeComplete()
	{
		finishRemove();
	}
	#endregion

	public void finishLoadFromServer()
	{
		_listeners.notifyFinishLoad(true);
	}

	public void setAttackRangeRef(RangeController range)
	{
		_attackRange = range;
	}

	public RangeController getAttackRangeRef()
	{
		return _attackRange;
	}

	private void startTimer(double totalTimeSec, double completeTimeSec, Battle onComplete)
	{
		// Any running timer is replaced, so an upgrade and a removal never tick at the same time.
		stopTimer();
		_barHelper = new BarHelper(totalTimeSec, completeTimeSec);
		_timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(AdminID.getNextValidID(),
			totalTimeSec, completeTimeSec, new InvokeTimeFinish(onComplete));
	}

	private void stopTimer()
	{
		// The instance check lets OnDestroy run when no GlobalTimePlanner instance exists, while
		// the fields below are still cleared.
		if (_timePlanner != null && SingletonEntity<GlobalTimePlanner>.Instance != null)
		{
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_timePlanner);
		}
		_timePlanner = null;
		_barHelper = null;
	}

	private void OnDestroy()
	{
		stopTimer();
	}
}
