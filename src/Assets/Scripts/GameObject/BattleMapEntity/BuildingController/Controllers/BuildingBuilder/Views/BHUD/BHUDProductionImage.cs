/*
 * Base for icons of a building's ongoing production. It captures the building ID once, then
 * re-checks the production on start, change and pause events from UnitProductionManager, hiding on
 * finish. Subclasses supply the building hooks and the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BHUDProductionImage : BHUD
{
	private bool _initialized;
	private int _idBuilding;
	protected Image _unitImage;

	public override void init()
	{
		// Setup, including the captured building ID, runs once per component.
		if (_initialized) return;
		base.init();
		_initialized = true;

		_idBuilding = _bmEntity.getID();
		_unitImage = transform.Find("UnitImage").GetComponent<Image>();

		setPositionInMiddleTop();
		checkProduction(Singleton<UnitProductionManager>.Instance.getProduction(_idBuilding));
	}

	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();

		// The icon sits one unit left of the standard middle-top position.
		transform.position += Vector3.right * -1;
	}

	protected abstract void listenToBuilding(bool listen);

	protected abstract bool setIcon(Productions.Production production);

	protected override void registerAllListeners()
	{
		listenToBuilding(true);
		onRegisterListenersHandler();
	}

	protected void onRegisterListenersHandler()
	{
		// Removing first prevents duplicate subscriptions when the building re-registers.
		onRemoveListenersHandler();

		Singleton<UnitProductionManager>.Instance.OnProductionStart += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionChanged += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinish;
	}

	protected void onRemoveListenersHandler()
	{
		if (Singleton<UnitProductionManager>.Instance != null)
		{
			Singleton<UnitProductionManager>.Instance.OnProductionStart -= onProductionUpdated;
			Singleton<UnitProductionManager>.Instance.OnProductionChanged -= onProductionUpdated;
			Singleton<UnitProductionManager>.Instance.OnProductionPaused -= onProductionUpdated;
			Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinish;
		}
	}

	private void onProductionUpdated(int buildingID, Productions.Production production)
	{
		if (buildingID == _idBuilding)
		{
			checkProduction(production);
		}
	}

	/// <summary>
	/// Finishing hides the icon without calling setIcon.
	/// </summary>
	private void onProductionFinish(int buildingID, Productions.Production production)
	{
		if (buildingID == _idBuilding)
		{
			hide();
		}
	}

	private void checkProduction(Productions.Production production)
	{
		// setIcon is evaluated last, so it runs only for a production that exists, is not
		// completed and is not paused. If it returns false, the icon is hidden.
		if (production == null || production.isCompleted() || production.isPaused() || !setIcon(production))
		{
			hide();
			return;
		}
		show();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		onRemoveListenersHandler();
		if (_bmEntity != null)
		{
			listenToBuilding(false);
		}
	}
}
