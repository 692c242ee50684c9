/*
 * Accept and cancel buttons shown above a building being placed. Selecting binds the entity and
 * follows its can-build state to place the HUD and enable accept, and the buttons hand the
 * decision to BuildingManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDConstruction : BHUD
{
	public Button _acceptButton;
	public Button _cancelButton;

	void Awake()
	{
		_acceptButton.onClick.AddListener(clickInAccept);
		_cancelButton.onClick.AddListener(clickInCancel);
	}

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if (selected)
		{
			setBuildingAndRegisterListeners(battleMapEntity);
			setPositionInMiddleTop();
			_acceptButton.interactable = true;
			show();
		}
		else
		{
			hide();
			// Listeners are removed before _bmEntity is cleared, because unregistering needs the
			// entity.
			unRegisterAllListeners();
			_bmEntity = null;
		}
	}

	protected override void registerAllListeners()
	{
		_bmEntity.getListenersInterface().addCanBuildListener(canBuildHandler, 1);
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		if (_bmEntity != null)
		{
			_bmEntity.getListenersInterface().removeCanBuildListener(canBuildHandler);
		}
	}

	private bool canBuildHandler(bool canBuild)
	{
		// The handler is also used to follow the building as it moves, so the HUD is repositioned
		// before accept is toggled.
		setPositionInMiddleTop();
		_acceptButton.interactable = canBuild;
		// The listener always reports true, whatever canBuild was.
		return true;
	}

	public void clickInAccept()
	{
		Singleton<BuildingManager>.Instance.buildCreatingEntity();
	}

	public void clickInCancel()
	{
		Singleton<BuildingManager>.Instance.deleteBuildingIfCreating();
	}
}
