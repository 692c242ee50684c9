using UnityEngine;

/// <summary>
/// The "fill mana" signal over an idle spell house: no mana in production while the mana is not full.
/// </summary>
public class BHUDManaProductionTrain : BHUD
{
	public override void init()
	{
		base.init();
		hide();
		setPositionInMiddleTop();
	}

	protected override void registerAllListeners()
	{
		SpellHouse spellHouse = (SpellHouse)_bmEntity;
		spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
		spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		onRegisterListenersHandler();
	}

	private void onRegisterListenersHandler()
	{
		onRemoveListenersHandler();

		_bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
		_bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
		Singleton<UnitProductionManager>.Instance.OnProductionStart += onProductionUpdated;
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionUpdated;
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.MANA, changeInMana);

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
			Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionUpdated;
		}
		if (Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.MANA, changeInMana);
		}
	}

	private void onProductionUpdated(int buildingID, Productions.Production production)
	{
		if (buildingID == _bmEntity.getID())
		{
			setSelected(_bmEntity.getController().isSelected());
		}
	}

	private void changeInMana(int currentValue, int maxValue)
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
	/// Hidden while selected, placed, built or upgraded; else shown when no mana is produced and the mana is not full.
	/// </summary>
	public bool setSelected(bool selected)
	{
		BattleMapEntityController controller = _bmEntity.getController();
		if (selected || controller.isPreCreating() || controller.isUpgrading())
		{
			setShow(false);
			return true;
		}

		bool producing = Singleton<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
		setShow(!producing && !Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.MANA));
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
			SpellHouse spellHouse = (SpellHouse)_bmEntity;
			spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}
}
