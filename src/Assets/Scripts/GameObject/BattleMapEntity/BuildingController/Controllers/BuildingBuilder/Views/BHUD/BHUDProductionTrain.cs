/*
 * Hint shown when a production building is idle. It is visible only when the entity is not
 * selected, not pre-creating and not upgrading, and needShow holds. By default needShow means no
 * production is running and the produced resource is not full. Selection, upgrade, production and
 * resource-change events each recompute this through setSelected.
 */
using UnityEngine;

public abstract class BHUDProductionTrain : BHUD
{
	public override void init()
	{
		base.init();
		// The hint starts hidden until the first recompute, which happens during listener
		// registration.
		hide();
		setPositionInMiddleTop();
	}

	protected abstract EResource getProducedResource();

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

		// The visibility is computed once right away, so the hint is correct before any event
		// arrives.
		setSelected(_bmEntity.getController().isSelected());
	}

	protected void onRemoveListenersHandler()
	{
		_bmEntity.getListenersInterface().removeSelectedListener(setSelected);
		_bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
		// The singleton checks let unregistering run during teardown, while entity listeners are
		// removed unconditionally.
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
		// Starting an upgrade hides the hint directly, and finishUpgrade recomputes it.
		setShow(false);
	}

	public void finishUpgrade(bool ok)
	{
		setSelected(_bmEntity.getController().isSelected());
	}

	public bool setSelected(bool selected)
	{
		BattleMapEntityController controller = _bmEntity.getController();
		// It is visible only when every condition holds. For example, a selected barrack never
		// shows the hint, even when idle.
		setShow(!selected && !controller.isPreCreating() && !controller.isUpgrading() && needShow());
		return true;
	}

	protected virtual bool needShow()
	{
		// It is shown only when nothing is being produced and there is room to store the output.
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
