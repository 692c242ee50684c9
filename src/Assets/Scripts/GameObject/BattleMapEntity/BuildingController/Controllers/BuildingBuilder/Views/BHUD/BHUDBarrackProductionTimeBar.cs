/*
 * Progress bar and countdown for a barrack's current unit. Update runs only while the component is
 * enabled, and production events toggle that along with visibility. Listening to
 * UnitProductionManager follows the barrack's own register and unregister events.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDBarrackProductionTimeBar : BHUD
{
	private TMPro.TextMeshProUGUI _text;
	private Image _bar;
	private int _idBuilding;
	private bool _initialized;
	private Productions.UnitProduction _unitProduction;

	public override void init()
	{
		// Setup runs once per component, though setBuildingAndRegisterListeners can call init
		// again.
		if (_initialized) return;
		base.init();
		_initialized = true;

		_text = GetComponentInChildren<TMPro.TextMeshProUGUI>();
		_text.color = Color.white;
		_bar = transform.Find("ProductionBarSprite").GetComponent<Image>();
		_idBuilding = _bmEntity.getID();

		Productions.Production production = Singleton<UnitProductionManager>.Instance.getProduction(_idBuilding);
		// Only an unpaused production starts ticking. A missing or paused one leaves the bar
		// hidden and Update disabled.
		if (production != null && !production.isPaused())
		{
			_unitProduction = (Productions.UnitProduction)production;
			enabled = true;
			show();
		}
		else
		{
			enabled = false;
			hide();
		}
	}

	protected override void registerAllListeners()
	{
		setPositionInMiddleTop();

		Barrack barrack = (Barrack)_bmEntity;
		barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
		barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		onRegisterListenersHandler();
	}

	private void onRegisterListenersHandler()
	{
		// Removing first means a repeated registration does not subscribe the handlers twice.
		onRemoveListenersHandler();

		Singleton<UnitProductionManager>.Instance.OnProductionStart += onProductionStart;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinish;
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;
	}

	private void onRemoveListenersHandler()
	{
		if (Singleton<UnitProductionManager>.Instance != null)
		{
			Singleton<UnitProductionManager>.Instance.OnProductionStart -= onProductionStart;
			Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinish;
			Singleton<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPaused;
		}
	}

	private void onProductionStart(int buildingID, Productions.Production production)
	{
		// The manager raises these events for every building, so other buildings are filtered out
		// by ID.
		if (buildingID != _idBuilding) return;

		_unitProduction = (Productions.UnitProduction)production;
		// A production that starts paused is stored but not displayed until it resumes.
		if (!production.isPaused())
		{
			enabled = true;
			show();
		}
	}

	private void onProductionPaused(int buildingID, Productions.Production production)
	{
		if (buildingID != _idBuilding) return;

		// The same event handles both pausing and resuming.
		if (production.isPaused())
		{
			enabled = false;
			hide();
		}
		else
		{
			_unitProduction = (Productions.UnitProduction)production;
			enabled = true;
			show();
		}
	}

	private void onProductionFinish(int buildingID, Productions.Production production)
	{
		if (buildingID != _idBuilding) return;

		_unitProduction = null;
		enabled = false;
		hide();
	}

	private void Update()
	{
		// A completed production is skipped, so the bar keeps its last value until the finish
		// event hides it.
		if (_unitProduction != null && !_unitProduction.isCompleted())
		{
			TimePrototypeHelper.TimePrototype time = _unitProduction.getTimeProtoypeInProgress();
			onRemainingSecChanged(time.remainingSecPerUnit, time.totalSecPerUnit);
		}
	}

	private void onRemainingSecChanged(float remainingSec, float totalSec)
	{
		// Fill is the elapsed share. For example, 15 s remaining out of 60 gives 0.75. A zero
		// total shows a full bar instead of dividing by zero.
		_bar.fillAmount = totalSec > 0 ? 1f - remainingSec / totalSec : 1f;
		// One second is added before formatting, so 0.4 s remaining is formatted as 1.4 s.
		_text.text = TimeUtils.getTimeString(remainingSec + 1, false, 2);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		onRemoveListenersHandler();
		// These events are unsubscribed only when an entity was bound, because registration needed
		// one.
		if (_bmEntity != null)
		{
			Barrack barrack = (Barrack)_bmEntity;
			barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}

	private void OnApplicationPause(bool paused)
	{
		// On resume, the bar refreshes at once instead of waiting for the next frame.
		if (!paused) Update();
	}
}
