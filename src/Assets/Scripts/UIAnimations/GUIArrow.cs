/*
 * Bobs an arrow back and forth: startAnimation moves it by _movementPosition over
 * _animationDuration and schedules revertAnimation for when that ends, which moves it back and
 * schedules startAnimation again. The loop runs until finishAnimation stops it and hides the
 * object, and Start hides the arrow at first.
 */
using UnityEngine;

using Cocos2D;
public class GUIArrow : MonoBehaviour
{
	public float _animationDuration;
	public Vector3 _movementPosition;
	private Transform _transform;

	private int _invokeId;

	void Start()
	{
		init();
	}


	public virtual void init()
	{
		_transform = transform;
		show(false);
	}
	
	public void show(bool show)
	{
		if (show)
		{
			startAnimation();
		}
		else
		{
			finishAnimation();
		}
	}

	public void startAnimation()
	{
		gameObject.SetActive(true);
		// Cancelling the pending callback first keeps only one scheduled leg alive if start is
		// called while a loop is already running.
		SingletonEntity< GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		CCActionManager.Instance.AddAction(new CCMoveBy(_animationDuration, _movementPosition), _transform, false);
		_invokeId = SingletonEntity< GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, new InvokeTimeFinish(new Battle(revertAnimation)), 1 ).id;
	}
	public void revertAnimation()
	{
		SingletonEntity< GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		CCActionManager.Instance.AddAction(new CCMoveBy(_animationDuration, -_movementPosition), _transform, false);
		_invokeId = SingletonEntity< GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, new InvokeTimeFinish(new Battle(startAnimation)), 1 ).id;
	}
	public void finishAnimation()
	{
		// Motion stops where it is, so a later start begins from that offset rather than from the
		// rest position.
		CCActionManager.Instance.RemoveAllActionsFromTarget(_transform);
		SingletonEntity< GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		gameObject.SetActive(false);
	}

	public void setMovements(Vector3 movement)
	{
		_movementPosition = movement;
	}


	public void setTime(float time)
	{
		_animationDuration = time;
	}
}
