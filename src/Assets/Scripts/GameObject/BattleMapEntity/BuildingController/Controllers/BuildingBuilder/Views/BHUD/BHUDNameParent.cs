/*
 * Wraps a BHUDName and binds it to the selected entity or releases it, keeping a reference to the
 * current entity.
 */
using UnityEngine;

public class BHUDNameParent : MonoBehaviour
{
	public BHUDName _bHUDName;
	private BattleMapGameEntity _battleMapEntity;

	public void init()
	{
	}

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if (selected)
		{
			_battleMapEntity = battleMapEntity;
			_bHUDName.setBuildingAndRegisterListeners(battleMapEntity);
		}
		else
		{
			// The label is hidden and unregistered before the reference is dropped.
			_bHUDName.hide();
			_bHUDName.unRegisterAllListeners();
			_battleMapEntity = null;
		}
	}

	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}
}
