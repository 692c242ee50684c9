/*
 * Thin wrapper over Unity PlayerPrefs. Each write and deleteAll call PlayerPrefs.Save straight
 * away, and the two flag setters store a bool as "1" or "0" under fixed keys.
 */
using UnityEngine;

public static class SaveSys
{
	public const string GAME_STATE_SAVED			= "GAME_STATE_SAVED";
	public const string MAIN_PLAYER_NODE_ID_CHANGED	= "MAIN_PLAYER_NODE_ID_CHANGED";

	public static bool resetingTheGame;

	public static string getString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void setString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	public static void deleteAll()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	public static void setGameStateSaved(bool saved)
	{
		setString(GAME_STATE_SAVED, saved ? "1" : "0");
	}

	public static void setMainPlayerNodeIDChanged(bool changed)
	{
		setString(MAIN_PLAYER_NODE_ID_CHANGED, changed ? "1" : "0");
	}
}
