/*
 * Compares two values with a Comparation via CompareTo; compareAndLog also logs an error naming
 * the failed check.
 */
using UnityEngine;
using System;

public static class ComparationUtils
{
	public static bool compare<T>(T a, T b, Comparation comparation) where T : IComparable<T>
	{
		int order							= a.CompareTo(b);
		switch (comparation)
		{
		case Comparation.equal:			return order == 0;
		case Comparation.lessOrEqual:	return order <= 0;
		}
		// Any Comparation other than equal and lessOrEqual gives false.
		return false;
	}

	public static bool compareAndLog<T>(string name, T a, T b, Comparation comparation) where T : IComparable<T>
	{
		bool ok								= compare(a, b, comparation);
		if (!ok)
		{
			Debug.LogError(name + " failed: " + a + " " + comparation + " " + b);
		}
		return ok;
	}
}
