/*
 * Fires when it has no caravan or its caravan reports being removed.
 */
using UnityEngine;


public class UHTFirstChestClickInCaravan : UserHelperTransition
{


    private Caravan _caravan;

    public UHTFirstChestClickInCaravan(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        // Because a null caravan fires, setCaravan must run before the first check.
        bool finish = _caravan == null || _caravan.isBeingRemoved();
        return finish;
    }
  

    public void setCaravan (Caravan caravan)
    {
        _caravan = caravan;
    }
}
