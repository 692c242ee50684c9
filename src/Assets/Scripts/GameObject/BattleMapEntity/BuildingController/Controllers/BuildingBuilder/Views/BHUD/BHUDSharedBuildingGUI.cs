/*
 * Drives the shared building GUI for one entity. Selecting the building shows its buttons, name,
 * level and move arrow, and starting an upgrade or a removal shows the matching shared bar. The
 * handlers go onto the entity's BuildingControllerListeners and onto the scene manager's
 * battle-map-loaded event, and unRegisterAllListeners and OnDestroy take them off again. An
 * upgrade or removal that starts while a scene is loading shows no bar at that moment;
 * onBattleMapLoaded restores the bars from the controller's state once a village map has loaded.
 */
using UnityEngine;

public class BHUDSharedBuildingGUI : BHUD
{
	protected override void registerAllListeners()
	{
		// Priority SELECTED (3) places this handler after lower-priority selection listeners,
		// because addByPriority keeps the list sorted in ascending order.
		_bmEntity.getListenersInterface().addSelectedListener(setSelected, SelectedEventComparer.SELECTED);
		_bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
		_bmEntity.getListenersInterface().addStartRemoveListener(startRemove);
		// Removing before adding keeps a second registration from subscribing the handler twice.
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		if (Singleton<SceneManager>.Instance != null)
		{
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
		}
		if (_bmEntity != null)
		{
			_bmEntity.getListenersInterface().removeSelectedListener(setSelected);
			_bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
			_bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
			_bmEntity.getListenersInterface().removeStartRemoveListener(startRemove);
		}
	}

	private void onBattleMapLoaded()
	{
		if (!Singleton<SceneManager>.Instance.isVillage()) return;

		if (_bmEntity.getController().isUpgrading())
		{
			// Brings back the bars that startUpgrade or startRemove skipped while the scene was
			// loading.
			Singleton<GUIManager>.Instance.showSharedUpgradeBar(_bmEntity, true);
		}
		if (_bmEntity.getController().isRemoving())
		{
			Singleton<GUIManager>.Instance.showSharedRemoveBar(_bmEntity, true);
		}
	}

	private bool setSelected(bool selected)
	{
		GUIManager guiManager = Singleton<GUIManager>.Instance;
		if (selected)
		{
			guiManager.showButtons(_bmEntity);
			guiManager.showSharedNameText(_bmEntity, true);
			guiManager.showSharedLevelText(_bmEntity, true);
			guiManager.showSharedBuildingMoveArrow(_bmEntity, true);
		}
		else
		{
			guiManager.hideButtons();
			guiManager.showSharedNameText(_bmEntity, false);
			guiManager.showSharedLevelText(_bmEntity, false);
			guiManager.showSharedBuildingMoveArrow(_bmEntity, false);
		}
		// Returning true never stops notifySelected, which halts the selection only on a false
		// answer.
		return true;
	}

	private void startUpgrade()
	{
		if (Singleton<SceneManager>.Instance.isLoadingScene()) return;

		Singleton<GUIManager>.Instance.showSharedUpgradeBar(_bmEntity, true);
		if (_bmEntity.getController().isSelected())
		{
			// Rebuilds the buttons only for the selected building, so they reflect the state
			// change that just happened.
			Singleton<GUIManager>.Instance.resetButtons();
		}
	}

	private void finishUpgrade(bool ok)
	{
		if (_bmEntity.getController().isSelected())
		{
			Singleton<GUIManager>.Instance.resetButtons();
		}
	}

	private void startRemove()
	{
		if (Singleton<SceneManager>.Instance.isLoadingScene()) return;

		Singleton<GUIManager>.Instance.showSharedRemoveBar(_bmEntity, true);
		if (_bmEntity.getController().isSelected())
		{
			Singleton<GUIManager>.Instance.resetButtons();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_bmEntity == null) return;

		unRegisterAllListeners();
		GUIManager guiManager = Singleton<GUIManager>.Instance;
		// The GUIManager instance can be null during teardown, so the bars and the selection GUI
		// are cleared only when it exists.
		if (guiManager != null)
		{
			guiManager.showSharedUpgradeBar(_bmEntity, false);
			guiManager.showSharedRemoveBar(_bmEntity, false);
			if (_bmEntity.getController().isSelected())
			{
				setSelected(false);
			}
		}
	}
}
