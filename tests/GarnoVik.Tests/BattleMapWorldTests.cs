using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BattleMapWorldTests : GameTest
{
    static readonly string ServedGameState = Path.Combine(ServerDirectory, "data", "gamestate.json");
    static readonly Vector2 ScreenCenter = new Vector2(Screen.width / 2, Screen.height / 2);

    static Vector2 screenPos(Vector2 worldPos) { return Camera.main.WorldToScreenPoint(worldPos); }

    /// <summary>The player drags the map until worldPos is in the middle of the screen.</summary>
    static void lookAt(Vector2 worldPos)
    {
        for (Vector2 offset = screenPos(worldPos) - ScreenCenter; offset.magnitude > 1f; offset = screenPos(worldPos) - ScreenCenter)
        {
            Vector2 step = new Vector2(Mathf.Clamp(offset.x, -ScreenCenter.x + 10, ScreenCenter.x - 10), Mathf.Clamp(offset.y, -ScreenCenter.y + 10, ScreenCenter.y - 10));
            Input.mouse(0, true, ScreenCenter + step);
            UnityHost.runFrame();
            Input.mousePosition = ScreenCenter;
            frames(2);
            Input.mouse(0, false, ScreenCenter);
            UnityHost.runFrame();
        }
    }

    static BaseGameEntity entity(int id) { return Singleton<EntityManager>.Instance.getEntityFromID(id); }

    static int num(JsonNode node) { return int.Parse((string)node); }

    static int nav(int x, int y) { return Singleton<BattleMap>.Instance.map.navGrid.getValue(x, y); }

    [Fact]
    public void theServedVillageStandsOnItsCellsWithTheArmyInItsCamp()
    {
        boot();

        JsonNode served = JsonNode.Parse(File.ReadAllText(ServedGameState));
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        foreach (JsonNode trap in served["bm"]["t"].AsArray())
            Assert.Equal(new Point(num(trap["x"]), num(trap["y"])), ((Trap)entity(num(trap["i"]))).cell);
        foreach (JsonNode obstacle in served["bm"]["e"].AsArray())
            Assert.Equal(new Point(num(obstacle["x"]), num(obstacle["y"])), ((EnvironmentEntity)entity(num(obstacle["i"]))).cell);

        List<BattleMapGameEntity> blocking = new List<BattleMapGameEntity>(battleMap.getAllBuidings());
        blocking.AddRange(battleMap.getEnvEntities());
        foreach (BattleMapGameEntity blocker in blocking)
        {
            Point pivot = blocker.calculateAndGetCollisionPivot();
            for (int x = pivot.x; x < pivot.x + blocker.cellsCollW; x++)
                for (int y = pivot.y; y < pivot.y + blocker.cellsCollH; y++)
                    Assert.Equal((int)blocker.getCommonModel().getTID(), nav(x, y));
        }

        IList<Unit> army = battleMap.getAttackerTeam().getUnits();
        Assert.Equal(served["au"].AsArray().Count, army.Count);
        foreach (Unit unit in army)
        {
            Assert.Same(unit, entity(unit.getID()));
            Assert.Equal(TID.TID_BUILDING_ARMY_CAMP, unit.getBuildingAssociated().getCommonModel().getTID());
            EntityLocalArea camp = EntityLocalArea.create(unit.getBuildingAssociated());
            Assert.InRange(unit.cell.x, camp.lowerLeft.x, camp.topRight.x);
            Assert.InRange(unit.cell.y, camp.lowerLeft.y, camp.topRight.y);
        }

        JsonNode defense = served["bm"]["du"][0];
        DefenseArmy defenseArmy = (DefenseArmy)entity(num(defense["i"]));
        List<Unit> defenders = battleMap.getDefenderTeam().getUnits().Where(u => u.getBuildingAssociated() == defenseArmy).ToList();
        Assert.Equal(defense["is"].AsArray().Count, defenders.Count);
        Assert.All(defenders, unit => Assert.Same(unit, entity(unit.getID())));
    }

    [Fact]
    public void aTapOnABuildingSelectsItSoItBlinksWithItsNameAndLevelOverIt()
    {
        boot();
        Building townHall = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL)[0];
        BuildingGraphic graphic = townHall.GetComponentInChildren<BuildingGraphic>();
        GUIManager gui = Singleton<GUIManager>.Instance;

        lookAt(townHall.getCenter());
        tapWorld(townHall.getCenter());

        Assert.True(townHall.getController().isSelected());
        Assert.True(graphic.isBlink());
        BHUDNameParent name = Array.Find(gui._sharedBHUDNameText, n => n.getBattleMapEntity() == townHall);
        Assert.Equal(TextModel.findByNameAndReplaceLbs(townHall.buildingModel.getNameTID()), name._bHUDName.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(name._bHUDName.isVisible());
        Assert.Contains(gui._sharedBHUDLevelText, l => l.getBattleMapEntity() == townHall);

        tapWorld(new Point(townHall.cell.x - 2, townHall.cell.y).gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE));

        Assert.False(townHall.getController().isSelected());
        Assert.False(graphic.isBlink());
        Assert.False(name._bHUDName.isVisible());
        Assert.DoesNotContain(gui._sharedBHUDLevelText, l => l.getBattleMapEntity() == townHall);
    }

    [Fact]
    public void anObstacleBeingClearedLeavesWhenItsTimeIsOverAndFreesItsCells()
    {
        const int StoneID = 31, ClearSeconds = 30;
        boot(servedWith(state =>
        {
            JsonNode stone = state["bm"]["e"].AsArray().First(e => num(e["i"]) == StoneID);
            stone["ct"] = (long.Parse((string)state["meta"]["s"]) + ClearSeconds).ToString();
        }));
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        EnvironmentEntity stone = (EnvironmentEntity)entity(StoneID);
        Assert.True(stone.getController().isRemoving());

        lookAt(stone.getCenter());
        tapWorld(stone.getCenter());
        Assert.True(stone.getController().isSelected());

        Assert.True(frames(() => entity(StoneID) == null, ClearSeconds * 40));
        Assert.DoesNotContain(stone, battleMap.getEnvEntities());
        Point size = stone.envModel.getTotalSize();
        for (int x = stone.cell.x; x < stone.cell.x + size.x; x++)
            for (int y = stone.cell.y; y < stone.cell.y + size.y; y++)
                Assert.Equal((int)TID.TID_NONE, nav(x, y));
        Assert.False(battleMap.isEnvEntityAtCell(stone.cell, size.x, size.y));
    }

    [Fact]
    public void aBuildingTakesTheCellsOfItsModelsSizeBlocksThoseInItsMiddleAndNothingMovesOffTheMap()
    {
        boot();
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        Building townHall = battleMap.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL)[0];
        Point cell = townHall.cell;
        Point size = townHall.buildingModel.getTotalSize();
        int tid = (int)TID.TID_BUILDING_TOWN_HALL;

        Assert.Same(townHall, battleMap.getBuildingAtCell(cell + size - new Point(1, 1)));
        Assert.Null(battleMap.getBuildingAtCell(new Point(cell.x + size.x, cell.y)));
        Assert.True(battleMap.isBuildingAtCells(cell - new Point(3, 3), 4, 4));
        Assert.False(battleMap.isBuildingAtCells(cell - new Point(4, 4), 4, 4));

        Assert.Equal((int)TID.TID_NONE, nav(cell.x, cell.y));
        Assert.Equal(tid, nav(cell.x + 1, cell.y + 1));
        Assert.Equal(tid, nav(cell.x + size.x - 2, cell.y + size.y - 2));
        Assert.Equal((int)TID.TID_NONE, nav(cell.x + size.x - 1, cell.y + size.y - 1));

        Assert.True(battleMap.canMoveToCell(cell, cell.y - 2, cell.x - 2, 1, 1, TID.TID_NONE));
        Assert.False(battleMap.canMoveToCell(cell + new Point(1, 1), cell.y, cell.x, 1, 1, TID.TID_NONE));
        int lastCol = Constants.BATTLE_MAP_GRID_SPACE.numCols - 1;
        Assert.True(battleMap.canMoveToCell(new Point(lastCol - 1, 40), 40, lastCol - 2, 2, 2, TID.TID_NONE));
        Assert.False(battleMap.canMoveToCell(new Point(lastCol, 40), 40, lastCol - 1, 2, 2, TID.TID_NONE));
    }

    [Fact]
    public void aNewBuildingFromTheShopGoesOnTheFirstFreeCellsInsideTheLimitsAndNotOnATrap()
    {
        LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
        boot(servedWith(state =>
        {
            state["bm"]["t"][0]["x"] = limit.minX.ToString();
            state["bm"]["t"][0]["y"] = limit.minY.ToString();
        }));
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        int gold = resources.getCurrentValue(EResource.GOLD);
        BuildingModel wall = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_WALL, 1);

        Singleton<BuildingManager>.Instance.createNewEntity(wall);
        Building placed = (Building)Singleton<GUIManager>.Instance.getCurrentEntity();
        Assert.Equal(new Point(limit.minX + Constants.SMALL_TILE_PER_BIG_TILE, limit.minY), placed.cell);

        EventSystem.Tap(Singleton<GUIManager>.Instance._sharedConstructionButtons._acceptButton.gameObject);

        Assert.Contains(placed, battleMap.getAllBuidings());
        Assert.Same(placed, entity(placed.getID()));
        Assert.Equal((int)TID.TID_BUILDING_WALL, nav(placed.cell.x + 3, placed.cell.y + 3));
        Assert.Equal(gold - wall.BuildCost, resources.getCurrentValue(EResource.GOLD));
    }

    [Fact]
    public void theEntityEventsFireWhenEntitiesSpawnAndWhenABuildingIsHitAndDestroyed()
    {
        List<BattleMapGameEntity> buildingsSpawned = new List<BattleMapGameEntity>(), buildingsHit = new List<BattleMapGameEntity>(), buildingsDestroyed = new List<BattleMapGameEntity>();
        List<BattleMapGameEntity> unitsPreSpawned = new List<BattleMapGameEntity>(), unitsPostSpawned = new List<BattleMapGameEntity>(), unitsDied = new List<BattleMapGameEntity>();
        List<BattleMapGameEntity> spells = new List<BattleMapGameEntity>();
        boot(atStart: () =>
        {
            BattleMapGameEntity.BuildingSpawnEvent += buildingsSpawned.Add;
            BattleMapGameEntity.BuildingTakeHitPointsEvent += buildingsHit.Add;
            BattleMapGameEntity.BuildingDestroyedEvent += buildingsDestroyed.Add;
            BattleMapGameEntity.UnitPreSpawnEvent += unitsPreSpawned.Add;
            BattleMapGameEntity.UnitPostSpawnEvent += unitsPostSpawned.Add;
            BattleMapGameEntity.UnitDiedEvent += unitsDied.Add;
            BattleMapGameEntity.SpellSpawnEvent += spells.Add;
        });
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        Assert.Equal(battleMap.getAllBuidings().OrderBy(b => b.getID()), buildingsSpawned.OrderBy(b => b.getID()));
        IList<Unit> army = battleMap.getAttackerTeam().getUnits();
        Assert.All(army, unit => Assert.Contains(unit, unitsPreSpawned));
        Assert.All(army, unit => Assert.Contains(unit, unitsPostSpawned));
        Assert.Empty(buildingsHit.Concat(buildingsDestroyed).Concat(unitsDied).Concat(spells));

        MessageDispatcher dispatcher = Singleton<MessageDispatcher>.Instance;
        Building wall = battleMap.getAllBuidingsByType(TID.TID_BUILDING_WALL)[0];
        dispatcher.DispatchMsg(0, -1, wall.getID(), MessageType.Msg_TakeHitPoints, 1);
        Assert.Equal(new[] { wall }, buildingsHit);
        Assert.Empty(buildingsDestroyed);
        dispatcher.DispatchMsg(0, -1, wall.getID(), MessageType.Msg_TakeHitPoints, wall.hitPoints);
        Assert.Equal(new[] { wall, wall }, buildingsHit);
        Assert.Equal(new[] { wall }, buildingsDestroyed);

        battleMap.addSpell(BaseModel<SpellModel>.getByTID(TID.TID_SPELL_EARTH_QUAKE, 1), wall.cell);
        Assert.Single(spells);
    }
}
