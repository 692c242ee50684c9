/*
 * Helper state that, on entry, hands its first transition a treasure caravan of the main player
 * that is not moving.
 */
using System.Collections.Generic;
using UnityEngine;


public class UHSFirstChestArrowCaravan : UserHelperState
{


   


    public UHSFirstChestArrowCaravan(UserHelperStateMachine stateMachine) : base(stateMachine) { }
    /// <summary>
    /// The first transition must be a UHTFirstChestClickInCaravan, since an as-cast to any other
    /// type gives null.
    /// </summary>
    public override void init()
    {

        CaravanManager caravanManager = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        List<Caravan> caravans = caravanManager.getCaravans();
        if (caravans.Count > 0)
        {
            for (int i = 0; i < caravans.Count; i++)
            {
                // When several caravans match, the loop keeps going, so the transition watches the
                // last match.
                if (caravans[i].isTreasureCaravan() && !caravans[i].isMoving())
                {
                  

                    Vector3 initCaravanArrow = Vector3.up * 0.8f;
                    Vector3 movementCaravanArrow = Vector3.up * 1.5f;

                    (getTransitions()[0] as UHTFirstChestClickInCaravan).setCaravan(caravans[i]);

                }
            }
        }
    }
    public override void finish()
    {
    }
}
