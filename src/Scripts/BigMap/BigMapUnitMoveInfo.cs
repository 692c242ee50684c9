/*
 * Move data for a unit group; each incoming-unit event records the unit's id, type and level in
 * its controller.
 */
using UnityEngine;

public class BigMapUnitMoveInfo : BigMapMoveInfo
{
	public UnitInfoController unitInfoController = new UnitInfoController();


	public void onIncUnitHandler(int buildingID, TID tid, int level, int unitID)
	{
		unitInfoController.addUnitInfo(unitID, tid, level);
	}

}
