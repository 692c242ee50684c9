/*
 * Converts days, hours and minutes to seconds, and formats seconds as up to numParts units from
 * days down to seconds.
 */
using UnityEngine;
using System;
using System.Text;

public static class TimeUtils
{
	public const int MIN_SEC					= 60;
	public const int HOUR_SEC					= 60 * MIN_SEC;
	public const int DAY_SEC					= 24 * HOUR_SEC;

	private static readonly int[] _unitSec		= { DAY_SEC, HOUR_SEC, MIN_SEC, 1 };
	private static readonly string[] _unitName	= { "d", "h", "m", "s" };

	public static double day2Sec(double days)
	{
		return days * DAY_SEC;
	}

	public static double hour2Sec(double hours)
	{
		return hours * HOUR_SEC;
	}

	public static double min2Sec(double mins)
	{
		return mins * MIN_SEC;
	}

	// "1d 2h", "5m 30s"...; showZeroParts keeps "1h 0m", without it "1h"
	public static string getTimeString(double sec, bool showZeroParts = true, int numParts = 2)
	{
		// Fractions are floored, so 59.9 gives 59s.
		long remaining						= (long)Math.Floor(sec);
		if (remaining <= 0)
		{
			// Zero, negative or sub-second input gives "0s".
			return "0" + _unitName[_unitName.Length - 1];
		}

		StringBuilder sb					= new StringBuilder();
		int parts							= 0;
		for (int i = 0; i < _unitSec.Length && parts < numParts; ++i)
		{
			long amount						= remaining / _unitSec[i];
			remaining						-= amount * _unitSec[i];
			// Leading zero units are skipped without counting; with showZeroParts off, a later
			// zero unit is skipped but still counts, so 86700 s with three parts gives "1d 5m".
			if (amount == 0 && (parts == 0 || !showZeroParts))
			{
				if (parts > 0)
				{
					++parts;
				}
				continue;
			}
			if (sb.Length > 0)
			{
				sb.Append(' ');
			}
			sb.Append(amount).Append(_unitName[i]);
			++parts;
		}
		return sb.ToString();
	}
}
