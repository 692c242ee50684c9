/*
 * Seeds Unity's global Random for repeatable runs; fastSqrt is plain Mathf.Sqrt.
 */
using UnityEngine;

public static class Utils
{
	public enum Orientation
	{
		Or_N,
		Or_NE,
		Or_E,
		Or_SE,
		Or_S,
		Or_SW,
		Or_W,
		Or_NW
	}

	public static void initDeterministicRandom(int seed)
	{
		Random.InitState(seed);
	}

	public static float fastSqrt(float value)
	{
		return Mathf.Sqrt(value);
	}
}
