using UnityEngine;
using UnityEngine.UI;

public class BHUDBarrackProductionFull : BHUD
{
	public Color _defaultColor = Color.white;

	public override void init()
	{
		base.init();
		hide();
		setPositionInMiddleTop();
		GetComponent<Image>().color = _defaultColor;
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

		_bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
		_bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
		Singleton<UnitProductionManager>.Instance.OnProductionStart += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionUpdated;
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, changeInPoblation);

		setSelected(_bmEntity.getController().isSelected());
	}

	private void onRemoveListenersHandler()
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
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION, changeInPoblation);
		}
	}

	private void onProductionUpdated(int buildingID, Productions.Production production)
	{
		if (buildingID == _bmEntity.getID())
		{
			setSelected(_bmEntity.getController().isSelected());
		}
	}

	private void changeInPoblation(int currentValue, int maxValue)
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

	public bool setSelected(bool selected)
	{
		if (selected || _bmEntity.getController().isUpgrading())
		{
			setShow(false);
			return true;
		}

		Productions.Production production = Singleton<UnitProductionManager>.Instance.getProduction(_bmEntity.getID());
		bool paused = production != null && production.isPaused();
		setShow(paused && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.POBLATION));
		return true;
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
			Barrack barrack = (Barrack)_bmEntity;
			barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}
}
