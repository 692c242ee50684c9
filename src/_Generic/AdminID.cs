using UnityEngine;

public static class AdminID
{
	private const int FIRST_VALID_ID			= 1;
	private const int FIRST_VALID_UNIT_BATTLE_ID	= 1000000;

	private static int _nextValidID				= FIRST_VALID_ID;
	private static int _nextValidUnitBattleID	= FIRST_VALID_UNIT_BATTLE_ID;

	public static int getNextValidID()
	{
		return _nextValidID++;
	}

	/// <summary>
	/// Keeps the next ids above an id already in use (loaded from the server or given before)
	/// </summary>
	public static void lastUsedID(int id)
	{
		if (id >= _nextValidID)
		{
			_nextValidID				= id + 1;
		}
	}

	public static void resetNextValidID()
	{
		_nextValidID					= FIRST_VALID_ID;
	}

	public static int getNextValidUnitBattleID()
	{
		return _nextValidUnitBattleID++;
	}

	public static void resetNextUnitValidID()
	{
		_nextValidUnitBattleID			= FIRST_VALID_UNIT_BATTLE_ID;
	}

	/// <summary>
	/// The battle map closes: its unit battle ids are free again. The other ids live on (moves, caravans, planners)
	/// </summary>
	public static void clear()
	{
		resetNextUnitValidID();
	}
}
