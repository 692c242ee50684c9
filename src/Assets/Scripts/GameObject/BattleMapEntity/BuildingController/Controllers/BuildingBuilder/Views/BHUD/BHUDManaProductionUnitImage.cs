/*
 * The icon of the resource a spell house is producing, one world unit left of where the other HUD
 * pieces go over the top of the entity. Start and pause events of this building's ID go to
 * checkProduction. It shows the icon only while a ResourceProduction is running. A finish event
 * hides it. Unlike the barrack's icon, it does not follow OnProductionChanged, and it sets the
 * sprite again on every check.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The icon of the resource (mana) a spell house is producing, beside its time bar.
/// </summary>
public class BHUDManaProductionUnitImage : BHUD
{
	private bool _initialized;
	private int _idBuilding;
	private Image _unitImage;

	public override void init()
	{
		// init runs on every bind; later calls keep the first building ID and image.
		if (_initialized) return;
		base.init();
		_initialized = true;

		_idBuilding = _bmEntity.getID();
		_unitImage = transform.Find("UnitImage").GetComponent<Image>();

		setPositionInMiddleTop();
		// The icon starts from the production the spell house has now.
		checkProduction(Singleton<UnitProductionManager>.Instance.getProduction(_idBuilding));
	}

	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();

		transform.position += Vector3.right * -1;
	}

	protected override void registerAllListeners()
	{
		// The entity must be a SpellHouse, or the cast throws.
		SpellHouse spellHouse = (SpellHouse)_bmEntity;
		spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
		spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		onRegisterListenersHandler();
	}

	private void onRegisterListenersHandler()
	{
		// Removing first keeps a repeated register event from adding the handlers twice.
		onRemoveListenersHandler();

		Singleton<UnitProductionManager>.Instance.OnProductionStart += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinish;
	}

	private void onRemoveListenersHandler()
	{
		if (Singleton<UnitProductionManager>.Instance != null)
		{
			Singleton<UnitProductionManager>.Instance.OnProductionStart -= onProductionUpdated;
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
	/// Shows the icon of the produced resource while the production goes on.
	/// </summary>
	private void checkProduction(Productions.Production production)
	{
		// A production of another kind, or none, gives null and hides the icon.
		Productions.ResourceProduction resourceProduction = production as Productions.ResourceProduction;
		if (resourceProduction == null || resourceProduction.isCompleted() || resourceProduction.isPaused())
		{
			hide();
			return;
		}

		// The sprite comes from the TID of the resource being produced.
		_unitImage.sprite = ResourceModel.getResourceIcon(resourceProduction.resourceTID);
		show();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unhooked from the manager even when the HUD was never bound.
		onRemoveListenersHandler();
		if (_bmEntity != null)
		{
			SpellHouse spellHouse = (SpellHouse)_bmEntity;
			spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}
}
