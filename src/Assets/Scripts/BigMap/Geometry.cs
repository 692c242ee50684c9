using UnityEngine;

public static class Geometry
{
	public static bool circleOverlapPoint(Vector2 center, float radius, Vector2 point)
	{
		return (point - center).sqrMagnitude <= radius * radius;
	}

	// point = a1 + (a2 - a1) * t; false, leaving t and point as they were, when the lines are parallel
	public static bool lineIntersection2D(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, ref float t, ref Vector2 point)
	{
		Vector2 da = a2 - a1;
		Vector2 db = b2 - b1;
		float denom = da.x * db.y - da.y * db.x;
		if (denom == 0f)
		{
			return false;
		}
		Vector2 ab = b1 - a1;
		t = (ab.x * db.y - ab.y * db.x) / denom;
		point = a1 + da * t;
		return true;
	}
}
