/*
 * Distance helpers; distanceSq skips the root, and fastMagnitude from (0,0) to (3,4) gives 5.
 */
using UnityEngine;

public static class Vector2Utils
{
    public static float distanceSq(Vector2 a, Vector2 b)
    {
        return (b - a).sqrMagnitude;
    }

    public static float fastMagnitude(float x1, float y1, float x2, float y2)
    {
        float dx = x2 - x1;
        float dy = y2 - y1;
        return Utils.fastSqrt(dx * dx + dy * dy);
    }
}
