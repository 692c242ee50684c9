/*
 * Parses enum names with Enum.TryParse and falls back to a default when the text matches nothing.
 */
using UnityEngine;
using System;

public static class ParseUtils
{
	public static T parseEnum<T>(string value, string defaultValue = "") where T : struct
	{
		T result;
		if (Enum.TryParse<T>(value, out result))
		{
			return result;
		}
		if (string.IsNullOrEmpty(defaultValue))
		{
			return default(T);
		}
		// Enum.Parse throws when defaultValue is itself no valid name of T.
		return (T)Enum.Parse(typeof(T), defaultValue);
	}

	public static T parseEnum<T>(string value, T defaultValue) where T : struct
	{
		T result;
		if (Enum.TryParse<T>(value, out result))
		{
			return result;
		}
		return defaultValue;
	}
}
