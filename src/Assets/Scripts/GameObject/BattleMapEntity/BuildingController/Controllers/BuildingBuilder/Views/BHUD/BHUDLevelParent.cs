/*
 * Binds its BHUDLevel label to a building on selection and, on deselection, hides it, drops its
 * listeners and forgets the building so getBattleMapEntity returns null.
 */
using UnityEngine;
public class BHUDLevelParent : MonoBehaviour
{
	public BHUDLevel _bHUDLevel;
	private BattleMapGameEntity _battleMapEntity;
	public void init()
	{
	}
	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if (selected)
		{
			this._battleMapEntity = battleMapEntity;
			this._bHUDLevel.setBuildingAndRegisterListeners(battleMapEntity);
		}
		else
		{
			this._bHUDLevel.hide();
			this._bHUDLevel.unRegisterAllListeners();
			this._battleMapEntity = null;
		}
	}
	public BattleMapGameEntity getBattleMapEntity()
	{
		return this._battleMapEntity;
	}
}
