/*
 * Holds global tuning rows, each keyed by a Name and carrying integer, float and boolean values,
 * and turns some of them into diamond (gem) prices. Each gem-pricing method fetches the two cost
 * rows that bracket the input, interpolates linearly between them and rounds to an integer. Inputs
 * past the highest bracket continue along that bracket's slope. getGemsForResource and
 * getGemsForTime pick their bracket with inline branching, while the march boosts build
 * ValueComparator segments and hand them to getCompareResult. The loot percentage methods choose a
 * PVE or non-PVE row from the type of the player on the battle map.
 */
using UnityEngine;

public class GlobalsModel : BaseModel<GlobalsModel>
{
    /// <summary>
    /// Each constant's value is the same text as its name and serves as a row's Name key; the
    /// methods below look rows up by these keys.
    /// </summary>
    public const string SPEED_UP_DIAMOND_COST_1_MIN = "SPEED_UP_DIAMOND_COST_1_MIN";
    public const string SPEED_UP_DIAMOND_COST_1_HOUR = "SPEED_UP_DIAMOND_COST_1_HOUR";
    public const string SPEED_UP_DIAMOND_COST_24_HOURS = "SPEED_UP_DIAMOND_COST_24_HOURS";
    public const string SPEED_UP_DIAMOND_COST_1_WEEK = "SPEED_UP_DIAMOND_COST_1_WEEK";

    public const string RESOURCE_DIAMOND_COST_100 = "RESOURCE_DIAMOND_COST_100";
    public const string RESOURCE_DIAMOND_COST_1000 = "RESOURCE_DIAMOND_COST_1000";
    public const string RESOURCE_DIAMOND_COST_10000 = "RESOURCE_DIAMOND_COST_10000";
    public const string RESOURCE_DIAMOND_COST_100000 = "RESOURCE_DIAMOND_COST_100000";
    public const string RESOURCE_DIAMOND_COST_1000000 = "RESOURCE_DIAMOND_COST_1000000";
    public const string RESOURCE_DIAMOND_COST_10000000 = "RESOURCE_DIAMOND_COST_10000000";

    public const string ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE = "ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE";

    public const string BIG_MAP_UNIT_RAD = "BIG_MAP_UNIT_RAD";

    public const string BIG_MAP_RESOURCE_RAD = "BIG_MAP_RESOURCE_RAD";

    public const string BIG_MAP_CHEST_RAD = "BIG_MAP_CHEST_RAD";

    public const string MAX_TREES_COUNT = "MAX_TREES_COUNT";

    public const string BIG_MAP_MOVE_BOOST = "BIG_MAP_MOVE_BOOST";

    public const string BIG_MAP_MOVE_SCOUT_BOOST_COST = "BIG_MAP_MOVE_SCOUT_BOOST_COST";
    public const string MARCH_BOOST_HOUSING_SPACE_50 = "MARCH_BOOST_HOUSING_SPACE_50";
    public const string MARCH_BOOST_HOUSING_SPACE_100 = "MARCH_BOOST_HOUSING_SPACE_100";
    public const string MARCH_BOOST_HOUSING_SPACE_150 = "MARCH_BOOST_HOUSING_SPACE_150";
    public const string MARCH_BOOST_HOUSING_SPACE_250 = "MARCH_BOOST_HOUSING_SPACE_250";
    public const string MARCH_BOOST_RESOURCE_CARAVAN_10000 = "MARCH_BOOST_RESOURCE_CARAVAN_10000";
    public const string MARCH_BOOST_RESOURCE_CARAVAN_100000 = "MARCH_BOOST_RESOURCE_CARAVAN_100000";
    public const string MARCH_BOOST_RESOURCE_CARAVAN_1000000 = "MARCH_BOOST_RESOURCE_CARAVAN_1000000";
    public const string MARCH_BOOST_RESOURCE_CARAVAN_10000000 = "MARCH_BOOST_RESOURCE_CARAVAN_10000000";
    public const string MARCH_BOOST_REINFORCMENT_TROOPS_10 = "MARCH_BOOST_REINFORCMENT_TROOPS_10";
    public const string MARCH_BOOST_REINFORCMENT_TROOPS_20 = "MARCH_BOOST_REINFORCMENT_TROOPS_20";
    public const string MARCH_BOOST_REINFORCMENT_TROOPS_30 = "MARCH_BOOST_REINFORCMENT_TROOPS_30";
    public const string MARCH_BOOST_REINFORCMENT_TROOPS_50 = "MARCH_BOOST_REINFORCMENT_TROOPS_50";

    public const string ITEM_INITIAL_STORAGE = "ITEM_INITIAL_STORAGE";
    public const string ITEM_MAX_STORAGE = "ITEM_MAX_STORAGE";
    public const string ITEM_INCREMENT_TO_UNLOCK = "ITEM_INCREMENT_TO_UNLOCK";

    public const string BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE = "BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE";

    public const string BIG_MAP_MOVE_SCOUT_SEC_PER_TILE = "BIG_MAP_MOVE_SCOUT_SEC_PER_TILE";

    public const string BIG_MAP_MOVE_BASE_SEC_PER_TILE = "BIG_MAP_MOVE_BASE_SEC_PER_TILE";

    public const string BIG_MAP_MOVE_WAIT_SEC = "BIG_MAP_MOVE_WAIT_SEC";

    public const string BIG_MAP_MOVE_BASE_COLDDOWN_SEC = "BIG_MAP_MOVE_BASE_COLDDOWN_SEC";

    public const string BIG_MAP_MOVE_BASE_BOOST_COST = "BIG_MAP_MOVE_BASE_BOOST_COST";

    public const string PRE_BATTLE_TIME_SECONDS = "PRE_BATTLE_TIME_SECONDS";

    public const string BATTLE_TIME_SECONDS = "BATTLE_TIME_SECONDS";

    public const string STORAGE_MEDIUM_START = "STORAGE_MEDIUM_START";

    public const string STORAGE_FULL_START = "STORAGE_FULL_START";

    public const string MIN_PERCENTAGE_FOR_GETTING_ONE_STAR = "MIN_PERCENTAGE_FOR_GETTING_ONE_STAR";

    public const string MIN_PERCENTAGE_FOR_GETTING_TWO_STAR = "MIN_PERCENTAGE_FOR_GETTING_TWO_STAR";
    public const string LOOT_PERCENTAGE_FOR_STORAGE = "LOOT_PERCENTAGE_FOR_STORAGE";
    public const string LOOT_PERCENTAGE_FOR_COLLECTOR = "LOOT_PERCENTAGE_FOR_COLLECTOR";
    public const string PVE_LOOT_PERCENTAGE_FOR_STORAGE = "PVE_LOOT_PERCENTAGE_FOR_STORAGE";
    public const string PVE_LOOT_PERCENTAGE_FOR_COLLECTOR = "PVE_LOOT_PERCENTAGE_FOR_COLLECTOR";

    public const string BIG_MAP_SECTOR_NUM_BIG_TILES_COL = "BIG_MAP_SECTOR_NUM_BIG_TILES_COL";

    public const string BIG_MAP_SECTOR_NUM_BIG_TILES_ROW = "BIG_MAP_SECTOR_NUM_BIG_TILES_ROW";

    public const string SOUND_CATEGORY_MELEE = "SOUND_CATEGORY_MELEE";

    public const string SOUND_CATEGORY_RANGE = "SOUND_CATEGORY_RANGE";

    public const string SOUND_CATEGORY_SPAWN = "SOUND_CATEGORY_SPAWN";

    public const string SOUND_MAX_VOLUME = "SOUND_MAX_VOLUME";

    public const string BIG_MAP_NODE_FIRE_SEC = "BIG_MAP_NODE_FIRE_SEC";

    public const string APPLY_RANK_TO_PVE = "APPLY_RANK_TO_PVE";

    public const string MAX_PVE_CAPTURE = "MAX_PVE_CAPTURE";

    public const string REPLAY_EXPIRES_DAYS = "REPLAY_EXPIRES_DAYS";
    public const string MAX_REPLAYS_STORE = "MAX_REPLAYS_STORE";

    public const string COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL = "COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL";
    public const string COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM = "COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM";
    public const string COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE = "COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE";
    public const string ARMY_READY_NOTIFICATION_HOUSING_LEFT = "ARMY_READY_NOTIFICATION_HOUSING_LEFT";
    public const string ARMY_READY_NOTIFICATION = "ARMY_READY_NOTIFICATION";

    public const string CONSTRUCTION_FINISH_NOTIFICATION = "CONSTRUCTION_FINISH_NOTIFICATION";
    public const string RESEARCHLAB_FINISH_NOTIFICATION = "RESEARCHLAB_FINISH_NOTIFICATION";
    public const string NEXT_QUEST_AVAILABLE_NOTIFICATION = "NEXT_QUEST_AVAILABLE_NOTIFICATION";
    public const string NEXT_QUEST_AVALIABLE_HOURS = "NEXT_QUEST_AVALIABLE_HOURS";

    /// <summary>
    /// A row carries all three typed values, and which one a caller reads depends on the key: the
    /// pricing code reads NumberValue and the loot methods read FloatValue.
    /// </summary>
    public string Name;
    public int NumberValue;
    public float FloatValue;
    public bool BoolValue;

    public GlobalsModel() {}

    /// <summary>
    /// One linear segment: inputs from min to max map onto prices from minValue to maxValue, and
    /// equal minValue and maxValue make the segment flat.
    /// </summary>
    public struct ValueComparator
    {
        public int min;
        public int max;
        public int minValue;
        public int maxValue;

        public ValueComparator(int min, int max, int minValue, int maxValue)
        {
            this.min = min;
            this.max = max;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }
    }

    public static int getGemsForResource(int amount)
    {
        int gems = 1;

        float startValue;
        float finalValue;
        float first;
        float second;

        // The decimal digit count picks the power-of-ten bracket: 500 has 3 digits, so first = 100
        // and second = 1000. The cap at 7 keeps amounts of 10,000,000 and above in the 1,000,000
        // to 10,000,000 bracket, extrapolating past its end.
        int length = Mathf.Min(amount.ToString().Length, 7);

        // Amounts under 100 use a flat line: m becomes 0, so the result is always startValue, 1
        // gem.
        if(length <= 2)
        {
            startValue = finalValue = 1;
            first = 0;
            second = 1;
        }
        else
        {
            // first and second are consecutive powers of ten, which getGlobalFromValue maps to
            // their resource cost keys.
            second = (int) Mathf.Pow(10, length);
            first = (int) Mathf.Pow(10, length - 1);
            startValue = findByProperty("Name", getGlobalFromValue((int) first)).NumberValue;
            finalValue = findByProperty("Name", getGlobalFromValue((int) second)).NumberValue;
        }
        
        float m = (finalValue - startValue) / (second - first);
        
        // With costs of 1 at 100 and 10 at 1000, an amount of 500 gives m = 9 / 900 = 0.01 and
        // 0.01 * 400 + 1 = 5 gems.
        gems = Mathf.RoundToInt(m * (amount - first) + startValue);
        return gems;
    }

    /// <summary>
    /// Maps a power of ten from 100 to 10,000,000 to its resource cost key; any other value keeps
    /// the default key.
    /// </summary>
    private static string getGlobalFromValue(int value)
    {
        string key = "1";

        switch(value)
        {
            case 100:
                key = RESOURCE_DIAMOND_COST_100;
                break;
            case 1000:
                key = RESOURCE_DIAMOND_COST_1000;
                break;

            case 10000:
                key = RESOURCE_DIAMOND_COST_10000;
                break;
            case 100000:
                key = RESOURCE_DIAMOND_COST_100000;
                break;
            case 1000000:

                key = RESOURCE_DIAMOND_COST_1000000;
                break;

            case 10000000:
                key = RESOURCE_DIAMOND_COST_10000000;
                break;
        }

        return key;
    }

    public static int getGemsForTime(float time)
    {
        int gems = 1;

        float startValue;
        float finalValue;
        float first;
        float second;

        // Brackets include their upper end, so a time exactly at a bracket end is priced by the
        // lower bracket, whose finalValue is that end's cost. At or below TimeUtils.MIN_SEC the
        // price is a flat 1 gem.
        if(time <= TimeUtils.MIN_SEC)
        {
            startValue = finalValue = 1;
            first = 0;
            second = 1;
        }
        else if(time <= TimeUtils.HOUR_SEC)
        {
            startValue = findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_1_MIN).NumberValue;
            finalValue = findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_1_HOUR).NumberValue;
            first = TimeUtils.MIN_SEC;
            second = TimeUtils.HOUR_SEC;
        }
        else if(time <= TimeUtils.DAY_SEC)
        {
            startValue = findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_1_HOUR).NumberValue;
            finalValue = findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_24_HOURS).NumberValue;
            first = TimeUtils.HOUR_SEC;
            second = TimeUtils.DAY_SEC;
        }
        else
        {
            startValue = findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_24_HOURS).NumberValue;
            finalValue = findByProperty("Name", GlobalsModel.SPEED_UP_DIAMOND_COST_1_WEEK).NumberValue;
            first = TimeUtils.DAY_SEC;
            // 604800 seconds is seven days; longer times are not capped and extend the
            // 24-hour-to-week slope.
            second = 604800;
        }

        float m = (finalValue - startValue) / (second - first);
        
        // Mathf.RoundToInt sends halfway values to the nearest even integer.
        gems = Mathf.RoundToInt(m * (time - first) + startValue);
        return gems;
    }

    /// <summary>
    /// The breakpoints are 50, 100, 150 and 250: up to 50 the price is the flat 50-space cost, then
    /// it rises linearly through the 100 and 150 costs to the 250 cost. With costs 2 at 50 and 4 at
    /// 100, a space of 75 gives 2 / 50 * 25 + 2 = 3 gems.
    /// </summary>
    public static int getGemsForMarchHousingSpace(int housingSpace)
    {
        int base_0_100 = findByProperty("Name", MARCH_BOOST_HOUSING_SPACE_50).NumberValue;

        int base_100_150 = findByProperty("Name", MARCH_BOOST_HOUSING_SPACE_100).NumberValue;
        int base_150_200 = findByProperty("Name", MARCH_BOOST_HOUSING_SPACE_150).NumberValue;
        int base_200 = findByProperty("Name", MARCH_BOOST_HOUSING_SPACE_250).NumberValue;

        ValueComparator[] comparators = new ValueComparator[]
        {
            new ValueComparator(0, 	  50,  base_0_100, base_0_100),
            new ValueComparator(50,  100,  base_0_100, base_100_150),
            new ValueComparator(100, 150, base_100_150, base_150_200),
            new ValueComparator(150, 250, base_150_200, base_200)
        };

        return getCompareResult(housingSpace, comparators);
    }

    /// <summary>
    /// Up to 10,000 loot the price is the flat 10,000 cost. From there it rises linearly between
    /// the costs at each power of ten up to 10,000,000, and beyond that it follows the last
    /// segment's slope.
    /// </summary>
    public static int getGemsForMarchCaravanResourceLoot(int resLoot)
    {
        int base_0_10000 = findByProperty("Name", MARCH_BOOST_RESOURCE_CARAVAN_10000).NumberValue;

        int base_10000_100000 = findByProperty("Name", MARCH_BOOST_RESOURCE_CARAVAN_100000).NumberValue;
        int base_100000_1000000 = findByProperty("Name", MARCH_BOOST_RESOURCE_CARAVAN_1000000).NumberValue;
        int base_1000000_10000000 = findByProperty("Name", MARCH_BOOST_RESOURCE_CARAVAN_10000000).NumberValue;

        ValueComparator[] comparators = new ValueComparator[]
        {
            new ValueComparator(0, 	 		  10000,  		   base_0_10000,   base_0_10000),
            new ValueComparator(10000, 		 100000,  		   base_0_10000,   base_10000_100000),
            new ValueComparator(100000, 	1000000, 		base_10000_100000,   base_100000_1000000),
            new ValueComparator(1000000, 	10000000, 	   base_100000_1000000,   base_1000000_10000000)
        };

        return getCompareResult(resLoot, comparators);
    }

    /// <summary>
    /// Takes the first segment whose max is at least value, so the segments must be in ascending
    /// order. Values above every max fall back to the last segment and extrapolate, and values
    /// below the first min take the first segment. The float cast on the numerator keeps the slope
    /// from being truncated by integer division.
    /// </summary>
    private static int getCompareResult(float value, ValueComparator[] comparators)
    {
        ValueComparator comparator;

        comparator = comparators[comparators.Length - 1];

        for(int i = 0; i < comparators.Length; i++)
        {
            if(value > comparators[i].max)
                continue;

            comparator = comparators[i];
            break;
        }

        float m = (float)(comparator.maxValue - comparator.minValue) / (comparator.max - comparator.min);

        return Mathf.RoundToInt(m * (value - comparator.min) + comparator.minValue);
    }

    public static float getLootPercentageCollector()
    {
        // The battle-map player's type decides between the PVE and non-PVE collector rows.
        bool isPVE = BigMapNodeModel.isPVE(Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getType());
        return FindByName(isPVE ? PVE_LOOT_PERCENTAGE_FOR_COLLECTOR : LOOT_PERCENTAGE_FOR_COLLECTOR).FloatValue;
    }

    public static float getLootPercentageStorage()
    {
        // Uses the same PVE test as getLootPercentageCollector but selects the storage rows.
        bool isPVE = BigMapNodeModel.isPVE(Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getType());
        return FindByName(isPVE ? PVE_LOOT_PERCENTAGE_FOR_STORAGE : LOOT_PERCENTAGE_FOR_STORAGE).FloatValue;
    }
}
