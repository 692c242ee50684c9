using UnityEngine;

/// <summary>
/// The signal over an idle producing building: nothing in production while its resource has room.
/// </summary>
public abstract class BHUDProductionTrain : BHUD
{
	public override void init()
	{
		base.init();
		hide();
		setPositionInMiddleTop();
	}

	/// <summary>The resource whose room the production fills: the army camps' population or the mana.</summary>
	protected abstract EResource getProducedResource();

	/// <summary>Follows (or stops following) the building's register and unregister events.</summary>
	protected abstract void listenToBuilding(bool listen);

	protected override void registerAllListeners()
	{
		listenToBuilding(true);
		onRegisterListenersHandler();
	}

	protected void onRegisterListenersHandler()
	{
		onRemoveListenersHandler();

		_bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
		_bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
		Singleton<UnitProductionManager>.Instance.OnProductionStart += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionUpdated;
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(getProducedResource(), changeInResource);

		setSelected(_bmEntity.getController().isSelected());
	}

	protected void onRemoveListenersHandler()
	{
		_bmEntity.getListenersInterface().removeSelectedListener(setSelected);
		_bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
		if (Singleton<UnitProductionManager>.Instance != null)
		{
			Singleton<UnitProductionManager>.Instance.OnProductionStart -= onProductionUpdated;
			Singleton<UnitProductionManager>.Instance.OnProductionPaused -= onProductionUpdated;
			Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionUpdated;
		}
		if (Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(getProducedResource(), changeInResource);
		}
	}

	private void onProductionUpdated(int buildingID, Productions.Production production)
	{
		if (buildingID == _bmEntity.getID())
		{
			setSelected(_bmEntity.getController().isSelected());
		}
	}

	private void changeInResource(int currentValue, int maxValue)
	{
		setSelected(_bmEntity.getController().isSelected());
	}

	public void startUpgrade()
	{
		setShow(false);
	}

	public void finishUpgrade(bool ok)
	{
		setSelected(_bmEntity.getController().isSelected());
	}

	/// <summary>
	/// Hidden while selected, placed, built or upgraded; else shown when needShow says so.
	/// </summary>
	public bool setSelected(bool selected)
	{
		BattleMapEntityController controller = _bmEntity.getController();
		setShow(!selected && !controller.isPreCreating() && !controller.isUpgrading() && needShow());
		return true;
	}

	/// <summary>Nothing is produced and its resource has room.</summary>
	protected virtual bool needShow()
	{
		bool producing = Singleton<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
		return !producing && !Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(getProducedResource());
	}

	public void setShow(bool showGraphic)
	{
		if (showGraphic) show();
		else hide();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_bmEntity != null)
		{
			onRemoveListenersHandler();
			listenToBuilding(false);
		}
	}
}
