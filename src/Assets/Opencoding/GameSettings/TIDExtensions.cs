/*
 * Turns a TID into its numeric text, and tests whether it lies in the inclusive unit range 90000
 * to 99999.
 */
using UnityEngine;

public static class TIDExtensions
{
	public const int UNIT_FIRST				= 90000;
	public const int UNIT_LAST				= 99999;

	public static string ToStringAsInt(this TID tid)
	{
		return ((int)tid).ToString();
	}

	public static bool isUnitTid(TID tid)
	{
		int value								= (int)tid;
		return value >= UNIT_FIRST && value <= UNIT_LAST;
	}
}
