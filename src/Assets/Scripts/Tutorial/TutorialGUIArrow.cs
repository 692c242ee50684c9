/*
 * Extends the tutorial widget into an arrow that bobs along a movement vector around a base
 * position. The base is either set directly or tracks a named scene object plus an offset.
 * LateUpdate looks the object up by name until it is found, then moves the base with it every
 * frame.
 */
using UnityEngine;

public class TutorialGUIArrow : TutorialGUI
{
	public Vector2 _movement = Vector2.zero;
	public float _movementTime = 0.5f;

	/// <summary>
	/// Base position before the bounce is added. The transform itself is overwritten on every
	/// LateUpdate.
	/// </summary>
	private Vector3 _position;
	private string _objetiveName;
	private Transform _objetive;
	private Vector3 _objetiveOffset;
	private float _time;

	public override void init()
	{
		base.init();
		_position = transform.position;
	}

	public override void setPosition(Vector3 position)
	{
		_position = position;
		transform.position = position;
	}

	public void setMovement(Vector2 movement)
	{
		_movement = movement;
	}

	public void followObjetive(string objetiveName, Vector3 offset)
	{
		_objetiveName = objetiveName;
		_objetiveOffset = offset;
		// Cleared so LateUpdate looks up the new name instead of following the previous target.
		_objetive = null;
	}

	public void stopFollow()
	{
		_objetiveName = null;
		_objetive = null;
	}

	void LateUpdate()
	{
		if (_objetiveName != null)
		{
			// GameObject.Find is retried each frame until the object exists. If the found object
			// is destroyed later, Unity's null comparison makes it search again.
			if (_objetive == null)
			{
				GameObject objetive = GameObject.Find(_objetiveName);
				if (objetive != null)
				{
					_objetive = objetive.transform;
				}
			}
			if (_objetive != null)
			{
				_position = _objetive.position + _objetiveOffset;
			}
		}

		_time += Time.deltaTime;
		// PingPong runs bounce 0 to 1 and back over twice _movementTime. Example: with
		// _movementTime 0.5 and _time 0.75, the ratio is 1.5 and bounce is 0.5. A non-positive
		// time turns the bob off.
		float bounce = _movementTime > 0 ? Mathf.PingPong(_time / _movementTime, 1.0f) : 0;
		transform.position = _position + (Vector3)_movement * bounce;
	}
}
