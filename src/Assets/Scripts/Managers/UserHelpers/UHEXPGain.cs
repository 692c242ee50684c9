/*
 * Runs a helper state machine that shows an EXP-gain image, flies it along a curve to a point near
 * the screen's top-left corner, then fades it out and finishes. setImage must be called before
 * init, and setEffectImage before finish, because the first state and finish read those fields.
 */
using UnityEngine;

public class UHEXPGain : UserHelperStateMachine 
{
	private EffectImage _effectImage;
	private Transform _image;
	public UHEXPGain() : base()
	{
	}

	public override void init ()
	{
		UserHelperState actualState;
		UserHelperTransition transitionB;
		
		actualState = new UHSEXPGainInit(this);


		setFirstState(actualState);
		
		transitionB = new UHTEXPGainNeedStart(this);
		
		actualState.addTransition(transitionB);
		
		actualState = new UHSEXPGainSetMovement(this);
		transitionB.setNextState(actualState);
		
		transitionB = new UHTEXPGainMoveCamera(this);
		actualState.addTransition(transitionB);
		// Pointing this transition back at the movement state makes each camera move run that
		// state's finish and init again, which rebuilds the curve toward a recomputed target.
		transitionB.setNextState(actualState);
		
		transitionB = new UHTEXPGainReachPoint(this);
		actualState.addTransition(transitionB);
		
		actualState = new UHSEXPGainRemovingEffect(this);
		transitionB.setNextState(actualState);


		transitionB = new UHTEXPGainFinish(this);
		actualState.addTransition(transitionB);

		
		base.init();
	}
	
	public override void finish ()
	{
		base.finish ();
		_effectImage.finish(true);
	}

	public void setImage(Transform transform)
	{
		_image = transform;
	}

	public Transform getImage()
	{
		return _image;
	}

	private Vector3 _finalPos;
	public Vector3 calculateFinalPoint()
	{
        Vector3 gold = new Vector3(.05f, .93f);

        _finalPos = Camera.main.ViewportToWorldPoint(gold);

		return _finalPos;
	}
	public Vector3 getFinalPoint()
	{
		return _finalPos;
	}
	
	public void setEffectImage(EffectImage effectImage)
	{
		_effectImage = effectImage;
	}
}
