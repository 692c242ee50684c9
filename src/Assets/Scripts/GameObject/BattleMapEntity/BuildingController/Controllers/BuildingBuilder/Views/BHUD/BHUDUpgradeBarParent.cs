using UnityEngine;

public class BHUDUpgradeBarParent : BHUD
{
	public BHUDRemoveBar _upgradeBar;
	public BHUDRemoveBarBG _upgradeBarBG;
	public BHUDRemoveBarTimeText _upgradeBarTimeText;

	private BattleMapGameEntity _battleMapEntity;

	public override void init()
	{
		base.init();
	}

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if (selected)
		{
			_battleMapEntity = battleMapEntity;
			_upgradeBar.setBuildingAndRegisterListeners(battleMapEntity);
			_upgradeBarBG.setBuildingAndRegisterListeners(battleMapEntity);
			_upgradeBarTimeText.setBuildingAndRegisterListeners(battleMapEntity);

			_battleMapEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
		}
		else
		{
			_upgradeBar.hide();
			_upgradeBar.unRegisterAllListeners();
			_upgradeBarBG.hide();
			_upgradeBarBG.unRegisterAllListeners();
			_upgradeBarTimeText.hide();
			_upgradeBarTimeText.unRegisterAllListeners();

			if (_battleMapEntity != null)
			{
				_battleMapEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
			}
			_battleMapEntity = null;
		}
	}

	private void finishUpgrade(bool ok)
	{
		setupWith(null, false);
	}

	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}
}
