using UnityEngine;

/**
 * The units of one type the attacker brought to the battle. They are pre-spawned out of the map and
 * given to the battle one by one, in the order of the UnitInfoController.
 */
public class UnitItem : AttackItem
{
    private static int allUnitsRemaining;

    private UnitInfoController unitInfoController;
    private UnitModel unitModel;

    public UnitItem(UnitInfoController unitInfoController, UnitModel unitModel)
    {
        this.unitInfoController = unitInfoController;
        this.unitModel = unitModel;
        startUnitsCount = unitInfoController.getCount(unitModel.TID);
        numUnits = startUnitsCount;
        allUnitsRemaining += numUnits;
    }

    public static void resetRemainingUnits()
    {
        allUnitsRemaining = 0;
    }

    /**
     * The units of every UnitItem not deployed yet
     */
    public static int getAllUnitsRemaining()
    {
        return allUnitsRemaining;
    }

    public override ICommonModel getCommonModel()
    {
        return unitModel;
    }

    public override bool isMoreThanZero()
    {
        return numUnits > 0;
    }

    public override bool canSpawn()
    {
        return numUnits > 0;
    }

    public override void spawn()
    {
        base.spawn();
        allUnitsRemaining--;
    }

    /**
     * The ID and TID of the next unit to deploy, and the units left in the queue
     */
    public void getInstanceInfo(ref int ID, ref TID unitTID, ref int queueAmount)
    {
        int nextUnit = startUnitsCount - numUnits;
        int count = 0;
        for (int i = 0; i < unitInfoController.unitInfos.Count; i++)
        {
            UnitInfoController.UnitInfo unitInfo = unitInfoController.unitInfos[i];
            if (unitInfo.unitTID != unitModel.TID)
                continue;

            if (count == nextUnit)
            {
                ID = unitInfo.ID;
                break;
            }
            count++;
        }
        unitTID = unitModel.TID;
        queueAmount = numUnits;
    }
}
