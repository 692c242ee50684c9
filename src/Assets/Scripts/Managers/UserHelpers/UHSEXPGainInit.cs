/*
 * First state of the EXP-gain machine: its init activates the image object held by the owning
 * UHEXPGain.
 */
using UnityEngine;
using Cocos2D;

public class UHSEXPGainInit : UserHelperState
{

    public UHSEXPGainInit(UserHelperStateMachine stateMachine)
        : base(stateMachine) { }
    public override void init()
    {
		(_stateMachine as UHEXPGain).getImage().gameObject.SetActive(true);
    }
 

	public override void finish()
	{
			
	}
}
