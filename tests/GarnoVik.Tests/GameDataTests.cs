/*
 * Loads the game tables once, in the static constructor, by stepping the loader's enumerator to
 * its end, and keeps every progress value it reports. The facts then query those tables through
 * the static model lookups: levels, column searches, text placeholders and grid conversions. The
 * tables and the Unity host are process-wide state, so the assembly attribute turns off parallel
 * test collections.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoVik.Loading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameDataTests
{
    /// <summary>
    /// Static, so the first fact can read the values that the one-time load in the static
    /// constructor collected.
    /// </summary>
    static readonly List<float> progress = new List<float>();

    /// <summary>
    /// Runs once per test run, before any fact of this class. Every fact therefore sees tables that
    /// are already loaded.
    /// </summary>
    static GameDataTests()
    {
        IEnumerator loading = new AssetLoaderHelper().loadCSV(p => progress.Add(p));
        // Stepping the enumerator with no frame waits runs the whole load synchronously.
        while (loading.MoveNext()) { }
    }

    [Fact]
    public void loadingTheTablesReportsRisingProgressEndingAtOne()
    {
        // The last reported value must be exactly 1, not just close to it.
        Assert.Equal(1f, progress[progress.Count - 1]);
        // Equal consecutive values pass. Only a drop fails.
        for (int i = 1; i < progress.Count; i++) Assert.True(progress[i] >= progress[i - 1]);
    }

    [Fact]
    public void consecutiveRowsOfOneNameAreItsLevels()
    {
        // Levels are passed explicitly. Level 2 yields the row exported as town_hall_lvl2, and the
        // name lookup at the same level must return that very instance.
        BuildingModel townHall = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_TOWN_HALL, 2);
        Assert.Equal("town_hall_lvl2", townHall.ExportName);
        Assert.Equal(2, townHall.Level);
        Assert.Same(townHall, BaseModel<BuildingModel>.FindByName("Town Hall", 2));
        // Three consecutive rows of the town hall give a level count of 3. Asking for the next
        // level from level 2 gives level 3.
        Assert.Equal(3, BaseModel<BuildingModel>.getLevelCount(TID.TID_BUILDING_TOWN_HALL));
        Assert.Equal("town_hall_lvl3", BaseModel<BuildingModel>.getBMLastLevel(TID.TID_BUILDING_TOWN_HALL).ExportName);
        Assert.Equal(3, townHall.getBMNextLevel(TID.TID_BUILDING_TOWN_HALL).Level);
        // A building with a single row counts as a unique level.
        Assert.True(BaseModel<BuildingModel>.isUniqueLevel(TID.TID_BUILDING_ANCIENT_DART_TOWER));
        // Without a level argument, the lookup on TID_NONE yields null rather than a row.
        Assert.Null(BaseModel<BuildingModel>.getByTID(TID.TID_NONE));
    }

    [Fact]
    public void findsRowsByAnyColumn()
    {
        // findByProperty returns one row, matched on any column named by string.
        Assert.Equal(2, BaseModel<BuildingModel>.findByProperty("ExportName", "mortar_lvl2").Level);
        List<BuildingModel> walls = BaseModel<BuildingModel>.FindAllByProperty("Name", "Wall");
        // FindAllByProperty returns every match, here in level order 1 then 2.
        Assert.Equal(new[] { 1, 2 }, walls.ConvertAll(w => w.Level));
        // The globals table is reached through the same generic lookup by name.
        Assert.Equal(0.5f, BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR").FloatValue);
    }

    [Fact]
    public void textPlaceholdersAreReplaced()
    {
        // The host is reset and a GameInfo object is placed in the fresh scene before the text
        // lookup.
        UnityHost.reset();
        new GameObject("GameInfo").AddComponent<GameInfo>();
        // Each pair replaces its key token, so both <count> and <resource> are filled in.
        string text = TextModel.findByNameAndReplaceLbs("TID_TEXT_CONFIRMATION_BUY_RESOURCE",
            new KeyValuePair<string, string>("<count>", "500"), new KeyValuePair<string, string>("<resource>", "gold"));
        Assert.Equal("Buy 500 gold?", text);
    }

    [Fact]
    public void cellsAndWorldPositionsConvertBothWays()
    {
        // Samples every 13th column and every 17th row rather than every cell.
        for (int x = 0; x < Constants.BATTLE_MAP_GRID_SPACE.numCols; x += 13)
            for (int y = 0; y < Constants.BATTLE_MAP_GRID_SPACE.numRows; y += 17)
            {
                Point cell = new Point(x, y);
                Assert.Equal(cell, cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE).worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE));
                // The hierarchy grid groups cells by integer division by 4. For example, cell
                // (26,34) maps to (6,8).
                Assert.Equal(new Point(x / 4, y / 4), cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
            }
        // One fixed pair checks the big map's conversion to its sector grid.
        Assert.Equal(new Point(49, 49), new Point(727, 727).gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE));
    }
}
