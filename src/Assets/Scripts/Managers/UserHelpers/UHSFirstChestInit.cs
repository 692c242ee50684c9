/*
 * Starting state with empty init and finish; it exists only to carry the transitions that leave
 * it.
 */
using UnityEngine;

public class UHSFirstChestInit : UserHelperState 
{
    public UHSFirstChestInit(UserHelperStateMachine stateMachine) : base(stateMachine) { }
    public override void init()
    {
    }
    public override void finish()
    {
    }
}
