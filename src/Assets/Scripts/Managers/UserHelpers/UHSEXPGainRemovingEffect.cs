/*
 * Last EXP-gain state: when left, it fades the image's sprite out over 0.2 seconds and finishes
 * the machine.
 */
using UnityEngine;
using Cocos2D;
public class UHSEXPGainRemovingEffect : UserHelperState
{
    public UHSEXPGainRemovingEffect(UserHelperStateMachine stateMachine)
        : base(stateMachine) { }
    public override void init()
    {
    }
    public override void finish()
    {
			// Finishing here makes nextState return at once, so the null next state is never
			// entered.
			if (!_stateMachine.isFinish ()) {
			SpriteRenderer spriteRenderer = (_stateMachine as UHEXPGain).getImage().GetComponentInChildren<SpriteRenderer>();
            CCActionManager.Instance.AddAction(new CCFadeOut(0.2f), spriteRenderer, false);
			(_stateMachine as UHEXPGain).finish ();
		}

    }
}
