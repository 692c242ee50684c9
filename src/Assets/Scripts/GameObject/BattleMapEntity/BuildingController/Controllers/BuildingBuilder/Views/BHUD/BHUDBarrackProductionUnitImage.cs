/*
 * The icon of the unit a barrack is training, placed one world unit left of where the other HUD
 * pieces go over the top of the entity. Start, change and pause events of this building's ID go to
 * checkProduction, which shows the icon only while a UnitProduction is running. A finish event
 * hides it. The sprite is fetched only when the icon name of the unit in progress changes from the
 * one shown.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The icon of the unit a barrack is training, beside its time bar.
/// </summary>
public class BHUDBarrackProductionUnitImage : BHUD
{
	private bool _initialized;
	private int _idBuilding;
	private Image _unitImage;
	private string _currentIcon;

	public override void init()
	{
		// init runs on every bind; later calls keep the first building ID and image.
		if (_initialized) return;
		base.init();
		_initialized = true;

		_idBuilding = _bmEntity.getID();
		// The prefab needs a child named UnitImage that holds an Image.
		_unitImage = transform.Find("UnitImage").GetComponent<Image>();

		setPositionInMiddleTop();
		// The icon starts from the production the barrack has now.
		checkProduction(Singleton<UnitProductionManager>.Instance.getProduction(_idBuilding));
	}

	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();

		// Shifted to the left so the icon stands beside the time bar, not over it.
		transform.position += Vector3.right * -1;
	}

	protected override void registerAllListeners()
	{
		Barrack barrack = (Barrack)_bmEntity;
		barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
		barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		onRegisterListenersHandler();
	}

	private void onRegisterListenersHandler()
	{
		onRemoveListenersHandler();

		Singleton<UnitProductionManager>.Instance.OnProductionStart += onProductionUpdated;
		// The changed event lets the icon follow when the unit in training changes.
		Singleton<UnitProductionManager>.Instance.OnProductionChanged += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinish;
	}

	private void onRemoveListenersHandler()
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

	private void onProductionFinish(int buildingID, Productions.Production production)
	{
		if (buildingID == _idBuilding)
		{
			hide();
		}
	}

	/// <summary>
	/// Shows the icon of the unit in training while the training goes on.
	/// </summary>
	private void checkProduction(Productions.Production production)
	{
		// Any other kind of production, or none, gives null and hides the icon.
		Productions.UnitProduction unitProduction = production as Productions.UnitProduction;
		if (unitProduction == null || unitProduction.isCompleted() || unitProduction.isPaused())
		{
			hide();
			return;
		}

		UnitPrototypeHelper.UnitPrototype prototype = unitProduction.getUnitProtoypeInProgress();
		// The model is looked up by the TID and level of the unit in progress, so each level can
		// have its own icon.
		UnitModel unitModel = BaseModel<UnitModel>.getByTID(prototype.tid, prototype.unitLevel);
		// The sprite is fetched only when the icon name differs from the one shown.
		if (_currentIcon != unitModel.IconExportName)
		{
			_currentIcon = unitModel.IconExportName;
			_unitImage.sprite = SpriteCache.Instance.getGUISprite(_currentIcon);
		}
		show();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unhooked from the manager even when the HUD was never bound.
		onRemoveListenersHandler();
		if (_bmEntity != null)
		{
			Barrack barrack = (Barrack)_bmEntity;
			barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}
}
