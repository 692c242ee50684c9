/*
 * Flies the EXP-gain image to the machine's target along a Bezier curve and fades it out over
 * twice the starting time. Each init, including re-entry after a camera move, recomputes the
 * target and rebuilds the curve over the time still left.
 */
using UnityEngine;
using Cocos2D;

public class UHSEXPGainSetMovement : UserHelperState
{
    float _time = 1f;
    private Vector3 _expWorldPos;
    private Transform _graphicTransform;
	private bool _fadeOutSetted;
    private CCAction _curveAction;

    public UHSEXPGainSetMovement(UserHelperStateMachine stateMachine)
        : base(stateMachine) { }
    public override void init()
    {
       
        if (_graphicTransform == null)
        {
		_graphicTransform = (_stateMachine as UHEXPGain).getImage();
        }

        _expWorldPos = (_stateMachine as UHEXPGain).calculateFinalPoint();

		if (!_fadeOutSetted)
		{
			CCActionManager.Instance.AddAction(new CCFadeOut(_time*2), _graphicTransform.GetComponent<SpriteRenderer>(), false);
			_fadeOutSetted = true;
		}

        createCurve();
    }
    public override void update(float time)
    {
        _time -= time;


        base.update(time);
    }


	public override void finish()
	{
			
	}

    void createCurve()
    {
        // Once the time is used up, a rebuilt curve still lasts 0.1 seconds.
        _time = Mathf.Max(0.1f, _time);


        CCActionManager.Instance.RemoveAction(_curveAction);

        CCBezierConfig bezier;

        bezier = new CCBezierConfig();
        bezier.EndPosition = _expWorldPos;

        Vector2 inverse = _expWorldPos - _graphicTransform.position;

        Vector2 controlPoint = (_expWorldPos + _graphicTransform.position) * 0.5f;
        // From (0,0) to (3,4): distance 5 and midpoint (1.5,2); rotating (1,1,1) about Y gives
        // (-1,1,-1), which is scaled by 1 and subtracted, so the control point is (2.5,1).
        inverse = Quaternion.Euler(0, 180, 0) * Vector3.one * inverse.magnitude * 0.2f;
        
        controlPoint -= inverse ;
        bezier.ControlPoint1 = controlPoint;
        bezier.ControlPoint2 = _expWorldPos;


        _curveAction = new CCBezierTo(_time, bezier);
        CCActionManager.Instance.AddAction(_curveAction, _graphicTransform, false);
    }
}
