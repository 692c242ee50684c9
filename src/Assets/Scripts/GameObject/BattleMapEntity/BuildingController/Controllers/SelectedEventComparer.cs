/*
 * Orders priority/delegate pairs by priority alone; CAN_BUILD and SELECTED are priority values
 * passed to the add methods.
 */
using System;
using System.Collections.Generic;

public class SelectedEventComparer : IComparer<KeyValuePair<int, Delegate>>
{
	public const int CAN_BUILD = 2;
	public const int SELECTED = 3;

	public int Compare(KeyValuePair<int, Delegate> a, KeyValuePair<int, Delegate> b)
	{
		return a.Key.CompareTo(b.Key);
	}
}
