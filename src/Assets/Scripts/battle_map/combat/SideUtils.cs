/*
 * Checks whether a Side flag set holds every bit of Side.all_sides.
 */
using UnityEngine;

public static class SideUtils
{
	public static bool isAllSides(Side sides)
	{
		return (sides & Side.all_sides) == Side.all_sides;
	}
}
