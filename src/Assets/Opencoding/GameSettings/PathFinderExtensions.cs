/*
 * Sorts TID values by numeric range into buildings, environment entities and traps, with both
 * bounds inclusive. A fixed list marks which building types count as resources. The three ranges
 * do not overlap, so a TID matches at most one of them.
 */
using UnityEngine;

public static class PathFinderExtensions
{
	public const int BUILDING_FIRST			= 10000;
	public const int BUILDING_LAST			= 19999;
	public const int ENVIRONMENT_FIRST		= 20000;
	public const int ENVIRONMENT_LAST		= 29999;
	public const int TRAP_FIRST				= 210000;
	public const int TRAP_LAST				= 219999;

	public static bool isAnyBuilding(this TID tid)
	{
		return inRange(tid, BUILDING_FIRST, BUILDING_LAST);
	}

	public static bool isAnyEnvironment(this TID tid)
	{
		return inRange(tid, ENVIRONMENT_FIRST, ENVIRONMENT_LAST);
	}

	public static bool isAnyTrap(this TID tid)
	{
		return inRange(tid, TRAP_FIRST, TRAP_LAST);
	}

	// the ones BuildingFactory makes a BuildingResource
	public static bool isAnyResource(this TID tid)
	{
		switch (tid)
		{
		case TID.TID_BUILDING_ARMY_CAMP:
		case TID.TID_BUILDING_MANA_STORAGE:
		case TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR:
		case TID.TID_BUILDING_ANCIENT_GOLD_MINE:
		case TID.TID_BUILDING_FOOD_COLLECTOR:
		case TID.TID_BUILDING_FOOD_STORAGE:
		case TID.TID_BUILDING_GOLD_MINE:
		case TID.TID_BUILDING_GOLD_STORAGE:
			return true;
		}
		return false;
	}

	private static bool inRange(TID tid, int first, int last)
	{
		int value								= (int)tid;
		// Both ends are included: 10000 and 19999 are buildings, while 20000 is environment.
		return value >= first && value <= last;
	}
}
