using UnityEngine;

public static class Utils
{
	/// <summary>
	/// The eight directions a unit can look at, clockwise from north; the value is the index of the direction.
	/// </summary>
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

	/// <summary>
	/// Seeds the random numbers, so that the same seed gives the same sequence again (battles and replays).
	/// </summary>
	public static void initDeterministicRandom(int seed)
	{
		Random.InitState(seed);
	}

	public static float fastSqrt(float value)
	{
		return Mathf.Sqrt(value);
	}
}
