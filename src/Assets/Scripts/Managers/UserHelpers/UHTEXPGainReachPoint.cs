/*
 * Fires once the image is within 0.5 world units of the machine's cached target on both x and y, a
 * square zone rather than a circle.
 */
using UnityEngine;

public class UHTEXPGainReachPoint : UserHelperTransition
{
    UHEXPGain _stateMachineCasted;
    float temp;

    private float _errorRange = 0.5f;

    public UHTEXPGainReachPoint(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

    public override bool checkChangeState()
    {
        if (_stateMachineCasted == null)
        {
            _stateMachineCasted = (_stateMachine as UHEXPGain);
        }

        bool reached = false;

        // Target (2,3) and image (2.3,2.6) give gaps of 0.3 and 0.4, both under 0.5, so it fires.
        reached = Mathf.Abs(_stateMachineCasted.getFinalPoint().x - _stateMachineCasted.getImage().position.x) < _errorRange;
        reached &= Mathf.Abs(_stateMachineCasted.getFinalPoint().y - _stateMachineCasted.getImage().position.y) < _errorRange;
        return reached ;
    }
}
