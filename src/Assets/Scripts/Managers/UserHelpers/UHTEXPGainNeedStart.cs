/*
 * Always fires, so whichever state owns it is left on the next update check.
 */
using UnityEngine;

public class UHTEXPGainNeedStart : UserHelperTransition
{
	public UHTEXPGainNeedStart(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}
    public override bool checkChangeState()
    {
        return true;
    }
}
