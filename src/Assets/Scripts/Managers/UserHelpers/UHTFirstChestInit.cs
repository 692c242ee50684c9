/*
 * Fires when the main player has at least one treasure caravan that is not moving, the same test
 * UHSFirstChestArrowCaravan uses to choose the caravan it hands on. An empty caravan list returns
 * false.
 */
using System.Collections.Generic;
using UnityEngine;

public class UHTFirstChestInit : UserHelperTransition 
{
    public UHTFirstChestInit(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    {
        CaravanManager caravanManager = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        List<Caravan> caravans = caravanManager.getCaravans();
        if (caravans.Count > 0)
        {
            for (int i = 0; i < caravans.Count; i++)
            {
                if (caravans[i].isTreasureCaravan() && !caravans[i].isMoving())
                {
                    return true;
                }
            }
        }
        return false;
    }
}
