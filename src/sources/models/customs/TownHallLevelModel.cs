/*
 * Holds per-town-hall-level rows whose int columns give a count for each building type.
 * getMaxBuildingPerTHLevel reads one building type's column across all rows and indexes it by
 * level.
 */
using System.Collections;
using System.Collections.Generic;

public class TownHallLevelModel : BaseModel<TownHallLevelModel>
{	// data from the Excel columns (must match excel column name)
	public string	Name;
    public int      AttackCost;
	public int		DefenseArmy;
	public int		ArmyCamp;
	public int		FoodStorage;
	public int		GoldStorage;
	public int		FoodCollector;
	public int		GoldMine;
	public int		Barrack;
	public int		Wall;
	public int		ArcherTower;
	public int		Mortar;
	public int		SpellHouse;
	public int		ManaStorage;
	public int		ResearchLab;
	public int		WaveTower;
	public int		ChickenTrap;
    public int      BallistaTower;
	public int		MineTrap;

    /// <summary>
    /// Spaces are stripped from the model's name to find the column, and level is treated as
    /// 1-based. For example, "Archer Tower" at level 3 reads values[2] of the ArcherTower column.
    /// If no column is found, the result is 0.
    /// </summary>
    public static int getMaxBuildingPerTHLevel(ICommonModel commonModel, int level)
    {
		DebugUtils.Assert(level >= 0, "level must be greather than 0" );

        string commonModelName = commonModel.getName().Replace(" ", string.Empty);
        IList<object> values = getPropertyColumn(commonModelName);
        if (values != null)
        {
            return (int)values[level - 1];
        }
        return 0;
    }
}
