/*
 * Runs real battles on small villages from the data/combat folder. Each test boots with one
 * village file, attacks its pve_combat node and deploys units by tapping a spawn button and then a
 * cell. Frames then run while the test checks destruction, target choice, paths around walls and
 * defense damage through the battle controller, the defender team and the battle statistics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

public class CombatTests : GameTest
{
    void attackTheNodeOf(string village)
    {
        boot(Path.Combine(Repository, "tests", "GarnoVik.Tests", "data", "combat", village + ".json"));
        attack("pve_combat");
    }

    /// <summary>
    /// Records the units already on the map, taps the unit's spawn button and the cell, and returns
    /// the one unit not seen before; Single fails if the tap yields none or several.
    /// </summary>
    static Unit deploy(TID unit, Point cell)
    {
        List<Unit> onMap = battleMap.getAttackerTeam().getUnits().Where(u => !u.isSpawning()).ToList();
        EventSystem.Tap(Singleton<AttackGUIManager>.Instance.transform.Find("UnitsButtonsManager/List/Spawn" + unit).gameObject);
        tapCell(cell);
        return battleMap.getAttackerTeam().getUnits().Single(u => !u.isSpawning() && !onMap.Contains(u));
    }

    static BattleMap battleMap { get { return Singleton<BattleMap>.Instance; } }
    static BattleController battle { get { return battleMap.getAttackManager().getBattleController(); } }

    /// <summary>
    /// First defender building with this model name at this cell; First throws if there is none.
    /// </summary>
    static Building building(string name, int x, int y)
    {
        return battleMap.getDefenderTeam().getBuildings().First(b => b.buildingModel.Name == name && b.cell == new Point(x, y));
    }

    [Fact]
    public void deployedUnitsDestroyTheBuildingsWhileTheTowerKillsSomeOfThem()
    {
        attackTheNodeOf("battle");
        // Five footmen in a row, cells (76, 92) to (80, 92).
        for (int i = 0; i < 5; i++) deploy(TID.TID_FOOTMAN, new Point(76 + i, 92));

        Assert.True(frames(battle.isBattleEnded, 4000));
        Assert.Equal(1f, battle.getBattleInfo().getCurPercentageDestroyed());
        foreach (string name in new[] { "Town Hall", "Archer Tower", "Gold Storage" })
            Assert.False(battleMap.getDefenderTeam().getBuildings().First(b => b.buildingModel.Name == name).isAlive());
        BattleStadistics stats = battle.getBattleStadistics();
        // Statistics are indexed by TID and then by level, here 1.
        Assert.Equal(5, stats.unitsAttackerSpawn[TID.TID_FOOTMAN][1]);
        int dead = stats.unitsAttackerDeads[TID.TID_FOOTMAN][1];
        // The tower kills at least one footman but not all five; the survivors are the footmen
        // still on the map.
        Assert.InRange(dead, 1, 4);
        Assert.Equal(dead, (int)battle._currentUnits);
        Assert.Equal(5 - dead, battleMap.getAttackerTeam().getUnits().Count(u => !u.isSpawning()));
        foreach (TID destroyed in new[] { TID.TID_BUILDING_TOWN_HALL, TID.TID_BUILDING_ARCHER_TOWER, TID.TID_BUILDING_GOLD_STORAGE })
            Assert.Equal(1, stats.buildingsDestroyed[destroyed][1]);
        // The recorded replay must agree: 100 percent destroyed and five SpawnUnit commands.
        GarnoVik.Replay.ReplayLog replay = new GarnoVik.Replay.ReplayLog(Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder().getLongReplay());
        Assert.Equal(1f, replay.getBattlePercentage());
        Assert.Equal(5, replay.getBattleCMDSeq().Count(c => c.cmd == GarnoVik.Game.CMD.SpawnUnit));
    }

    [Fact]
    public void unitsWalkAroundAWallThatLeavesAWayShootOverARingAndBreakIt()
    {
        attackTheNodeOf("walls");
        deploy(TID.TID_FOOTMAN, new Point(124, 40));
        Unit archer = deploy(TID.TID_ARCHER, new Point(32, 40));
        deploy(TID.TID_FOOTMAN, new Point(12, 64));
        List<Building> walls = battleMap.getDefenderTeam().getBuildings().Where(b => b.isWall).ToList();
        // Walls left of x 60 form the ring around the gold storage; the others stand on the right
        // side, near the food storage.
        List<Building> ring = walls.Where(w => w.cell.x < 60).ToList();

        Building inRing = building("Gold Storage", 28, 60);
        // The archer damages the storage inside the ring while every ring wall is untouched and
        // the archer stays below y 56, so it shoots over the walls.
        Assert.True(frames(() => inRing.hitPoints < inRing.buildingModel.Hitpoints, 600));
        Assert.All(ring, wall => Assert.Equal(wall.buildingModel.Hitpoints, wall.hitPoints));
        Assert.True(archer.cell.y < 56);

        Building behindWall = building("Food Storage", 120, 64);
        // The food storage falls with no wall on the right side damaged, so the footman from (124,
        // 40) walked round them.
        Assert.True(frames(() => !behindWall.isAlive(), 3000));
        Assert.All(walls.Where(w => w.cell.x > 60), wall => Assert.Equal(wall.buildingModel.Hitpoints, wall.hitPoints));

        Assert.True(frames(() => !inRing.isAlive(), 3000));
        // When the ringed storage is gone, the only destroyed wall is the one at (24, 64).
        Assert.Equal(new[] { building("Wall", 24, 64) }, walls.Where(w => !w.isAlive()));
    }

    [Fact]
    public void aUnitGoesFirstForTheBuildingsItsTypePrefersAndThenForTheNearest()
    {
        attackTheNodeOf("preference");
        Unit footman = deploy(TID.TID_FOOTMAN, new Point(60, 120));
        Unit savage = deploy(TID.TID_SAVAGE, new Point(61, 120));

        Building townHall = building("Town Hall", 64, 148);
        Building storage = building("Gold Storage", 100, 80);
        // Once the storage takes damage, the footman is after the town hall and the savage after
        // the gold storage, though they were deployed on neighbouring cells.
        Assert.True(frames(() => storage.hitPoints < storage.buildingModel.Hitpoints, 600));
        Assert.Equal(townHall, footman.getTargetSys().getTarget());
        Assert.Equal(storage, savage.getTargetSys().getTarget());
        // When the storage is dead and the savage has a new target, that target is the town hall.
        Assert.True(frames(() => !storage.isAlive() && savage.getTargetSys().getTarget() != null, 2000));
        Assert.Equal(townHall, savage.getTargetSys().getTarget());
    }

    [Fact]
    public void theDefensesShootWhatComesInTheirRangeHitByHitTillItDies()
    {
        attackTheNodeOf("defenses");
        // Four footmen: one beyond every defense, one in the tower's range, one on the trap and
        // one for the defense army.
        Unit safe = deploy(TID.TID_FOOTMAN, new Point(12, 30));
        Unit shot = deploy(TID.TID_FOOTMAN, new Point(78, 76));
        Unit mined = deploy(TID.TID_FOOTMAN, new Point(125, 70));
        Unit fought = deploy(TID.TID_FOOTMAN, new Point(124, 96));
        DefenseBuilding tower = (DefenseBuilding)building("Archer Tower", 72, 96);
        Trap mine = battleMap.getAllTraps()[0];

        List<int> shotHP = new List<int>();
        // Each frame records shot's hit points when they change, and checks that any tower target
        // lies inside the tower's range ellipse.
        Assert.True(frames(() =>
        {
            if (shotHP.Count == 0 || shotHP[shotHP.Count - 1] != shot.hitPoints) shotHP.Add(shot.hitPoints);
            BattleMapGameEntity target = tower.getTargetSys().getTarget();
            if (target != null)
                Assert.True(TileUtils.insideRangeEllipse(tower.getBlockingPivotCell(), tower.cellsCollW, tower.cellsCollH, target.cell, target.cellsCollW, target.cellsCollH, tower.getAttackRange(), Comparation.lessOrEqual));
            return !shot.isAlive() && !fought.isAlive() && !mine.isAlive();
        }, 1200));
        // Six recorded values, full HP down one tower hit at a time: 100 HP and 20 damage would
        // read 100, 80, 60, 40, 20, 0.
        Assert.Equal(Enumerable.Range(0, 6).Select(i => shot.unitModel.Hitpoints - i * tower.buildingModel.Damage), shotHP);
        Assert.Equal(safe.unitModel.Hitpoints, safe.hitPoints);
        // The mined footman loses exactly one trap's damage, and two footmen die, the shot one and
        // the fought one.
        Assert.Equal(mined.unitModel.Hitpoints - mine.trapModel.Damage, mined.hitPoints);
        Assert.Equal(2, battle.getBattleStadistics().unitsAttackerDeads[TID.TID_FOOTMAN][1]);

        DefenseArmy squadHome = (DefenseArmy)building("Defense Army", 120, 116);
        // Afterwards every squad member stands on its own defense-army cell at the building, and
        // the building is back in the detecting state.
        Assert.True(frames(() => squadHome.getSquad().All(g => g.cell == squadHome.getDefenceArmyCell(g.getID()) && squadHome.isAtBuilding(g)), 600));
        Assert.True(squadHome.FSM.isInState(DetectUnitsDefenesArmyState.Instance));
    }
}
