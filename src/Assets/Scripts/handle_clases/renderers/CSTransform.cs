/*
 * Static setters that change only some parts of a Transform: position and local position keep z,
 * setScale keeps z, setLocalScaleX keeps y and z, and setRotationZ keeps the x and y Euler angles.
 */
using UnityEngine;

public static class CSTransform
{
	public static void setPosition(Transform t, Vector2 position)
	{
		setPosition(t, position.x, position.y);
	}

	public static void setPosition(Transform t, float x, float y)
	{
		t.position = new Vector3(x, y, t.position.z);
	}

	public static void setLocalPosition(Transform t, float x, float y)
	{
		t.localPosition = new Vector3(x, y, t.localPosition.z);
	}

	public static void setScale(Transform t, float x, float y)
	{
		t.localScale = new Vector3(x, y, t.localScale.z);
	}

	public static void setLocalScaleX(Transform t, float x)
	{
		Vector3 scale = t.localScale;
		t.localScale = new Vector3(x, scale.y, scale.z);
	}

	public static void setRotationZ(Transform t, float angleD)
	{
		Vector3 euler = t.localEulerAngles;
		t.localEulerAngles = new Vector3(euler.x, euler.y, angleD);
	}

	public static void setRotationZ(Transform t, Vector2 dir)
	{
		// The direction becomes degrees through Atan2, so (0,1) gives 90 and (-1,0) gives 180.
		setRotationZ(t, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
	}
}
