/*
 * Always fires, so its owning state is left on the next update check.
 */
using UnityEngine;

public class UHTEXPGainFinish : UserHelperTransition
{
	public UHTEXPGainFinish(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}
    public override bool checkChangeState()
    {
        return true;
    }
}
