/*
 * Hands out increasing IDs from two static counters: general IDs from 1 and unit battle IDs from
 * 1000000.
 */
using UnityEngine;

public static class AdminID
{
	private const int FIRST_VALID_ID			= 1;
	private const int FIRST_VALID_UNIT_BATTLE_ID	= 1000000;

	private static int _nextValidID				= FIRST_VALID_ID;
	private static int _nextValidUnitBattleID	= FIRST_VALID_UNIT_BATTLE_ID;

	public static int getNextValidID()
	{
		// Post-increment: the first call returns 1.
		return _nextValidID++;
	}

	public static void lastUsedID(int id)
	{
		// Keeps issued IDs above loaded ones: with next 5, lastUsedID(9) moves it to 10, while
		// lastUsedID(3) changes nothing.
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

	// only the unit battle ids are free again; the others (moves, caravans, planners) live on
	public static void clear()
	{
		resetNextUnitValidID();
	}
}
