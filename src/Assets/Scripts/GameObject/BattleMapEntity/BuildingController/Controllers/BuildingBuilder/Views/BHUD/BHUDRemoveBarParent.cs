/*
 * Drives the three pieces of a removal progress display (bar, background and time text) for one
 * map entity. Calling setupWith with selected true hands the entity to each piece so it can
 * register its own listeners, and subscribes finishRemove to the entity's finish-remove event.
 * Calling it with false hides and unregisters all three pieces and forgets the entity. When the
 * removal finishes, finishRemove runs that same false path, so the display tears itself down
 * without an outside call.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BHUDRemoveBarParent : BHUD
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

			_battleMapEntity.getListenersInterface().addFinishRemoveListener(finishRemove);
		}
		else
		{
			_upgradeBar.hide();
			_upgradeBar.unRegisterAllListeners();
			_upgradeBarBG.hide();
			_upgradeBarBG.unRegisterAllListeners();
			_upgradeBarTimeText.hide();
			_upgradeBarTimeText.unRegisterAllListeners();

			// The entity is still null if deselection happens before any selection, or runs a
			// second time after finishRemove has already cleared it.
			if(_battleMapEntity != null)
			{
				_battleMapEntity.getListenersInterface().removeFinishRemoveListener(finishRemove);
			}
			_battleMapEntity = null;
		}
	}

	/// <summary>
	/// Passing null is fine here, because the false branch never reads the entity argument.
	/// </summary>
	private void finishRemove()
	{
		setupWith(null, false);
	}

	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}
}
