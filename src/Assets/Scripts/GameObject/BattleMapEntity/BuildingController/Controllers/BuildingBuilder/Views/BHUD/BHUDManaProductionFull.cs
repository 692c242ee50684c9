/*
 * Shows an image over a spell house while its production is paused and the main player's mana is
 * full, hiding it otherwise. Wiring waits for the battle map scene-loaded event. battleMapLoaded
 * then hooks selection, upgrade and production events and evaluates the starting state. Selecting
 * the building, starting an upgrade, and production start, finish or resume for this building hide
 * the image. Deselection and pause re-run the paused-and-full test in setSelected.
 */
using UnityEngine;
using UnityEngine.UI;
public class BHUDManaProductionFull : BHUD
{
	public Color _defaultColor = Color.white;
	public override void init()
	{
		base.init();
		this.hide();
		this.setPositionInMiddleTop();
		base.GetComponent<Image>().color = this._defaultColor;
	}
	protected override void registerAllListeners()
	{
		if (this._bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
			// Removing before adding keeps a single subscription if registration runs more than
			// once.
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loaded(this.battleMapLoaded);
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loaded(this.battleMapLoaded);
		}
	}
	private void battleMapLoaded()
	{
		// Clears earlier subscriptions first, including this scene-loaded handler, so the wiring
		// below is not doubled and later scene loads no longer call battleMapLoaded.
		this.onRemoveListenersHandler();
		this._bmEntity.getListenersInterface().addSelectedListener(new BuildingControllerListeners.SelectedListener(this.setSelected), 1);
		this._bmEntity.getListenersInterface().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.startUpgrade));
		this._bmEntity.getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.finishUpgrade));
		Singleton<UnitProductionManager>.Instance.OnProductionStart += new UnitProductionManager.ProductionUpdated(this.onOnProductionStart);
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += new UnitProductionManager.ProductionUpdated(this.onProductionFinishHandler);
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += new UnitProductionManager.ProductionUpdated(this.onProductionPaused);
		// Sets the starting state as if deselected: shown only if production is paused and mana is
		// full.
		this.setSelected(false);
	}
	private void onRemoveListenersHandler()
	{
		if (Singleton<SceneManager>.Instance != null)
		{
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loaded(this.battleMapLoaded);
		}
		this._bmEntity.getListenersInterface().removeSelectedListener(new BuildingControllerListeners.SelectedListener(this.setSelected));
		this._bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.startUpgrade));
		this._bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.finishUpgrade));
		if (Singleton<UnitProductionManager>.Instance != null)
		{
			Singleton<UnitProductionManager>.Instance.OnProductionStart -= new UnitProductionManager.ProductionUpdated(this.onOnProductionStart);
			Singleton<UnitProductionManager>.Instance.OnProductionFinish -= new UnitProductionManager.ProductionUpdated(this.onProductionFinishHandler);
			Singleton<UnitProductionManager>.Instance.OnProductionPaused -= new UnitProductionManager.ProductionUpdated(this.onProductionPaused);
		}
	}
	private void onOnProductionStart(int buildingID, Productions.Production production)
	{
		bool isThisBuilding = buildingID == this._bmEntity.getID();
		if (isThisBuilding)
		{
			this.setShow(false);
		}
	}
	private void onProductionPaused(int buildingID, Productions.Production production)
	{
		bool isThisBuilding = buildingID == this._bmEntity.getID();
		if (isThisBuilding)
		{
			bool paused = production.isPaused();
			if (paused)
			{
				// Pausing re-runs the test with the real selection state, so the image stays
				// hidden while selected.
				this.setSelected(this._bmEntity.getController().isSelected());
			}
			else
			{
				this.setShow(false);
			}
		}
	}
	private void onProductionFinishHandler(int buildingID, Productions.Production production)
	{
		bool isThisBuilding = buildingID == this._bmEntity.getID();
		if (isThisBuilding)
		{
			this.setShow(false);
		}
	}
	public void startUpgrade()
	{
		this.setShow(false);
	}
	public void finishUpgrade(bool ok)
	{
	}
	public bool setSelected(bool selected)
	{
		if (selected)
		{
			this.setShow(false);
		}
		else
		{
			// Returns with visibility unchanged during an upgrade; startUpgrade already hid it.
			bool upgrading = this._bmEntity.getController().isUpgrading();
			if (upgrading)
			{
				return true;
			}
			// A building with no production counts as not paused, so the image stays hidden.
			bool paused = false;
			Productions.Production production = Singleton<UnitProductionManager>.Instance.getProduction(this._bmEntity.getID());
			if (production != null)
			{
				paused = production.isPaused();
			}
			if (paused && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.MANA))
			{
				this.setShow(true);
			}
			else
			{
				this.setShow(false);
			}
		}
		// Always returns true to the selection listener.
		return true;
	}
	public void setShow(bool showGraphic)
	{
		if (showGraphic)
		{
			this.show();
		}
		else
		{
			this.hide();
		}
	}
	private void OnDestroy()
	{
		// This call already drops the scene handler; removing it again below does nothing.
		this.onRemoveListenersHandler();
		if (Singleton<SceneManager>.Instance != null)
		{
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loaded(this.battleMapLoaded);
		}
	}
}
