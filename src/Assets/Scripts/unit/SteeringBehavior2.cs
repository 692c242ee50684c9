/*
 * Seek-only steering for a unit: while seeking is on, calculate returns a velocity of the owner's
 * maximum speed toward the target point, and zero when seeking is off or the owner already stands
 * on the target.
 */
using UnityEngine;

public class SteeringBehavior2
{
	private Unit _owner;
	private Vector2 _target;
	private bool _seekOn;

	public SteeringBehavior2(Unit owner)
	{
		init(owner);
	}

	public void init(Unit owner)
	{
		_owner = owner;
		_seekOn = false;
	}

	public void setTarget(Vector2 target)
	{
		_target = target;
	}

	public void seekOn()
	{
		_seekOn = true;
	}

	public void seekOff()
	{
		_seekOn = false;
	}

	public Vector2 calculate()
	{
		if (!_seekOn)
		{
			return Vector2.zero;
		}
		return seek(_target);
	}

	private Vector2 seek(Vector2 target)
	{
		Vector2 toTarget = target - _owner.getPos();
		float distance = toTarget.magnitude;
		// A zero distance would make the scale below divide by zero.
		if (distance <= 0)
		{
			return Vector2.zero;
		}
		// The direction is scaled to max speed: a target 4 away with speed 2 scales the vector by
		// 0.5, giving length 2.
		return toTarget * (_owner.getMaxSpeed() / distance);
	}
}
