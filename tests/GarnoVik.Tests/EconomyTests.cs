/*
 * Runs the game's economy end to end. Each test boots the game, sometimes from an edited served
 * state, and finds entities by fixed IDs. It then advances simulated frames or taps world points
 * and HUD buttons. Finally it checks resource values, collector amounts, GUI objects and the
 * commands the server received, and sometimes the state reloaded by start(). Shared static helpers
 * cover entity lookup, the player's resource manager, HUD counters and chained button taps with a
 * few frames between them. Tests that speed time up by raising UnityHost.frameStep restore it to
 * 1/30 s before tapping, so later steps run at normal speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GarnoVik.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EconomyTests : GameTest
{
    /// <summary>
    /// Looks the entity up by ID and casts it with an explicit cast. A wrong T throws
    /// InvalidCastException, so a test fails right at the lookup if the fixture entity has another
    /// type.
    /// </summary>
    static T entity<T>(int id) where T : BattleMapGameEntity
    {
        return (T)Singleton<EntityManager>.Instance.getEntityFromID(id);
    }

    /// <summary>
    /// Fetched anew on every call rather than cached, so tests that restart with start() still read
    /// the current main player's values.
    /// </summary>
    static ResourceManager resources()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
    }

    /// <summary>
    /// Reads the label of a HUD counter by its path under GUIManager/HUD/Counters. Tests compare it
    /// with the value's ToString(), so the counter must show the bare number.
    /// </summary>
    static string counterText(string counter)
    {
        return GameObject.Find("GUIManager/HUD/Counters/" + counter + "/Text/Text").GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    /// <summary>
    /// Taps the screen at the entity's world center. This goes through the normal touch handling,
    /// selecting or collecting, rather than calling the entity directly.
    /// </summary>
    static void tap(BattleMapGameEntity target)
    {
        tapWorld(target.getCenter());
    }

    [Fact]
    public void aCollectorFillsOverTimeAndATapCollectsItIntoTheStorage()
    {
        boot();
        // Entity 8 collects gold. Entity 10 is a storage whose collector amount tracks the
        // player's gold total.
        BuildingResource mine = entity<BuildingResource>(8);
        BuildingResource storage = entity<BuildingResource>(10);
        int stock = mine.getCollector().getAmount();
        int gold = resources().getCurrentValue(EResource.GOLD);

        // At the 1/30 s step the other tests restore, 900 frames are 30 seconds of game time.
        // Growth is checked as a range of 3 to 4 so the test doesn't depend on where a whole unit
        // falls in that span.
        frames(900);
        int grown = mine.getCollector().getAmount() - stock;
        Assert.InRange(grown, 3, 4);

        // The stock is read again just before the tap because it kept growing during the frames.
        stock = mine.getCollector().getAmount();
        tap(mine);

        // Example: with 500 gold and a stock of 40, the collector reads 0 afterwards. The player,
        // the storage and the counter all read 540, and a floating label shows 40.
        Assert.Equal(0, mine.getCollector().getAmount());
        Assert.Equal(gold + stock, resources().getCurrentValue(EResource.GOLD));
        Assert.Equal(gold + stock, storage.getCollector().getAmount());
        Assert.Equal((gold + stock).ToString(), counterText("GoldCounter"));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<FloatingElement>(), e => e.GetComponent<TMPro.TextMeshPro>().text == stock.ToString());
        Assert.True(serverGot(CMD.CollectResources, "8"));
    }

    [Fact]
    public void aGoldMineBoostUsedFromTheInventoryDoublesWhatTheGoldMinesProduce()
    {
        // Before booting, an inventory item with id 90 of the gold collector boost type is
        // appended. The served state must already hold an array at ["ii"]["i"] for AsArray to
        // succeed.
        boot(servedWith(state => state["ii"]["i"].AsArray().Add(new JsonObject { ["i"] = "90", ["t"] = ((int)TID.TID_ITEM_BOOST_COLLECTOR_GOLD_NORMAL).ToString(), ["l"] = "1", ["ct"] = "0" })));
        BuildingResource mine = entity<BuildingResource>(8);
        // Opens the inventory, picks the boost entry and uses it, waiting five frames after each
        // tap. The assert message names any button that could not be found or tapped.
        foreach (string button in new[] { "InventoryButton", "ItemsDialog/Dialog/Content/Scroll/List/Gold Mine Boost", "ItemsDialog/Dialog/Content/Selected/UseButton" })
        {
            Assert.True(EventSystem.Tap(GameObject.Find(button)), "no " + button);
            frames(5);
        }

        // Only entity 8 shows the boost sign. Entity 9, another collector, keeps it hidden.
        Assert.True(mine.transform.Find("GUI/BoostSignalSprite").gameObject.activeSelf);
        Assert.False(entity<BuildingResource>(9).transform.Find("GUI/BoostSignalSprite").gameObject.activeSelf);
        Assert.True(serverGot(CMD.BoostBuilding, "8"));
        int stock = mine.getCollector().getAmount();
        // Over the same 30 seconds as the first test, the growth range doubles from 3–4 to 6–7.
        frames(900);
        Assert.InRange(mine.getCollector().getAmount() - stock, 6, 7);
    }

    [Fact]
    public void aFullStorageLeavesTheStockInTheCollector()
    {
        // The served state starts with food at its maximum, 1500 as checked below, and entity 9
        // holding stock. Because of that, its collector signal shows red.
        boot();
        BuildingResource collector = entity<BuildingResource>(9);
        Image signal = collector.transform.Find("GUI/CollectorSignalSprite").GetComponent<Image>();
        Assert.True(resources().isFull(EResource.FOOD));
        Assert.True(signal.gameObject.activeSelf);
        Assert.Equal(Color.red, signal.color);
        int stock = collector.getCollector().getAmount();

        // The signal sprite itself is tapped and one frame is run. Nothing moves: the stock stays,
        // the signal hides, a "Storage full!" message appears and no collect command is sent.
        EventSystem.Tap(signal.gameObject);
        UnityHost.runFrame();

        Assert.Equal(1500, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(stock, collector.getCollector().getAmount());
        Assert.False(signal.gameObject.activeSelf);
        Assert.Contains("Storage full!", messages());
        Assert.False(serverGot(CMD.CollectResources, "9"));
    }

    [Fact]
    public void theBarrackQueueTrainsItsUnitsIntoTheArmyCampsInOrderAndOnTime()
    {
        boot();
        List<TID> trained = new List<TID>();
        List<float> times = new List<float>();
        // Records the type and game time of every unit barrack 13 finishes. The handler stays
        // subscribed for the rest of the test.
        Singleton<UnitProductionManager>.Instance.OnProduceAUnit += (building, tid, level, unit) => { if (building == 13) { trained.Add(tid); times.Add(Time.time); } };
        int units = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().getUnitsCount();
        int population = resources().getCurrentValue(EResource.POBLATION);
        Transform gui = entity<Barrack>(13).transform.Find("GUI");
        Assert.True(gui.Find("BarrackProductionBar").gameObject.activeSelf);
        Assert.False(gui.Find("BarrackProductionTrain").gameObject.activeSelf);

        // Runs frames until barrack 13's production stops. The assert fails if it hasn't stopped
        // within 6000 frames, about 200 seconds at 1/30 s.
        Assert.True(frames(() => !Singleton<UnitProductionManager>.Instance.isProductionOn(13), 6000));

        // Once the queue is empty, the progress bar gives way to the finished-training sign.
        Assert.False(gui.Find("BarrackProductionBar").gameObject.activeSelf);
        Assert.True(gui.Find("BarrackProductionTrain").gameObject.activeSelf);

        // The served queue yields three archers, then five footmen. Gap i is the training time of
        // unit i+1: 25 s for the second and third archers, 20 s for each footman. Each gap may run
        // up to 0.1 s late, about three frames.
        Assert.Equal(new[] { TID.TID_ARCHER, TID.TID_ARCHER, TID.TID_ARCHER, TID.TID_FOOTMAN, TID.TID_FOOTMAN, TID.TID_FOOTMAN, TID.TID_FOOTMAN, TID.TID_FOOTMAN }, trained);
        float[] gaps = { 25f, 25f, 20f, 20f, 20f, 20f, 20f };
        for (int i = 0; i < gaps.Length; i++) Assert.InRange(times[i + 1] - times[i], gaps[i], gaps[i] + 0.1f);
        // All eight units join the army and add eight to population, so the camps had room for the
        // whole queue.
        Assert.Equal(units + 8, Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().getUnitsCount());
        Assert.Equal(population + 8, resources().getCurrentValue(EResource.POBLATION));
        Assert.Equal((population + 8).ToString(), counterText("PoblationCounter"));
    }

    [Fact]
    public void theSpellHouseFillsTheManaOneUnitAtATime()
    {
        boot();
        List<float> times = new List<float>();
        Singleton<UnitProductionManager>.Instance.OnProduceAUnit += (building, tid, level, unit) => { if (building == 14) times.Add(Time.time); };
        int mana = resources().getCurrentValue(EResource.MANA);
        Transform gui = entity<SpellHouse>(14).transform.Find("GUI");
        Assert.True(gui.Find("ManaProductionBar").gameObject.activeSelf);
        Assert.False(gui.Find("ManaProductionTrain").gameObject.activeSelf);

        // Same wait as for the barrack, bounded at 6000 frames for spell house 14.
        Assert.True(frames(() => !Singleton<UnitProductionManager>.Instance.isProductionOn(14), 6000));

        Assert.False(gui.Find("ManaProductionBar").gameObject.activeSelf);
        Assert.True(gui.Find("ManaProductionTrain").gameObject.activeSelf);

        // Two mana units finish 60 s apart. Each one shows in the player's mana, in entity 15's
        // collector and on the HUD counter.
        Assert.Equal(2, times.Count);
        Assert.InRange(times[1] - times[0], 60f, 60.1f);
        Assert.Equal(mana + 2, resources().getCurrentValue(EResource.MANA));
        Assert.Equal(mana + 2, entity<BuildingResource>(15).getCollector().getAmount());
        Assert.Equal((mana + 2).ToString(), counterText("ManaCounter"));
    }

    [Fact]
    public void aCollectorStopsAtItsCapacityAndKeepsWhatTheStorageCannotTake()
    {
        boot();
        BuildingResource mine = entity<BuildingResource>(8);
        // With 5 s frames, 4000 frames allow up to 20000 game seconds to fill the collector. The
        // 100 extra frames (500 s) check that it stops at its capacity of 2000.
        UnityHost.frameStep = 5f;
        Assert.True(frames(() => mine.getCollector().isFull(), 4000));
        frames(100);
        UnityHost.frameStep = 1f / 30f;
        Assert.Equal(2000, mine.getCollector().getAmount());
        // Room is what the gold storage can still take. Example: max 3000 with 2500 held gives
        // room 500, so gold ends at 3000 and 1500 of the 2000 stay in the collector, which keeps
        // the red signal.
        int room = resources().getMaxValue(EResource.GOLD) - resources().getCurrentValue(EResource.GOLD);

        tap(mine);

        Assert.Equal(resources().getMaxValue(EResource.GOLD), resources().getCurrentValue(EResource.GOLD));
        Assert.Equal(2000 - room, mine.getCollector().getAmount());
        Image signal = mine.transform.Find("GUI/CollectorSignalSprite").GetComponent<Image>();
        Assert.True(signal.gameObject.activeSelf);
        Assert.Equal(Color.red, signal.color);
    }

    /// <summary>
    /// Taps one of the selected entity's action buttons and waits five frames. The assert names a
    /// button that wasn't found or tapped.
    /// </summary>
    static void press(string button)
    {
        Assert.True(EventSystem.Tap(GameObject.Find("SharedBuildingGUI/BuildingsButtons/" + button)), "no " + button);
        frames(5);
    }

    [Fact]
    public void anUpgradeFinishesOnItsTimerAndRaisesTheLevelTheStorageAndThePlayer()
    {
        boot();
        BuildingResource storage = entity<BuildingResource>(15);
        BattleMapEntityController controller = storage.getController();
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        // Entity 15 starts mid-upgrade, with one builder free and its upgrade bar listed by the
        // GUI manager.
        Assert.True(controller.isUpgrading());
        Assert.Equal(1, resources().getCurrentValue(EResource.BUILDER));
        Assert.Contains(Singleton<GUIManager>.Instance.getAllSharedUpgradeBar(), bar => bar.getBattleMapEntity() == storage);
        // The planned completion time is read before waiting. The check below then requires the
        // upgrade to end between 0 and 1.1 s after it, neither early nor much late.
        double completeTime = controller.getBarHelper().getCompletedTimeSec();
        int level = player.getPlayerInfo().getPlayerLevel();

        Assert.True(frames(() => !controller.isUpgrading(), 6000));

        Assert.InRange(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() - completeTime, 0, 1.1);
        // Completion raises the building to level 2 and sets the mana maximum to that level's
        // MaxMana. It also frees the builder (1 to 2), updates its counter and raises the player
        // level by one.
        Assert.Equal(2, storage.buildingModel.Level);
        Assert.Equal(storage.buildingModel.MaxMana, resources().getMaxValue(EResource.MANA));
        Assert.Equal(2, resources().getCurrentValue(EResource.BUILDER));
        Assert.Equal("2", counterText("BuilderCounter"));
        Assert.Equal(level + 1, player.getPlayerInfo().getPlayerLevel());
        Assert.DoesNotContain(Singleton<GUIManager>.Instance.getAllSharedUpgradeBar(), bar => bar.getBattleMapEntity() == storage);
    }

    [Fact]
    public void anObstacleTheRemoveButtonPaysForLeavesTheMapWhenItsTimeIsOverAndFreesItsCells()
    {
        boot();
        EnvironmentEntity tree = entity<EnvironmentEntity>(29);
        int gold = resources().getCurrentValue(EResource.GOLD);
        // The Remove button sits among the selected entity's action buttons, so the tree is
        // selected first.
        tap(tree);
        Assert.True(tree.getController().isSelected());

        press("RemoveButton");

        // Paying starts removal, hides the Remove button and charges ClearCost in gold. It also
        // adds a remove bar and sends ClearObstacle for entity 29.
        Assert.True(tree.getController().isRemoving());
        Assert.Null(GameObject.Find("SharedBuildingGUI/BuildingsButtons/RemoveButton"));
        Assert.Equal(gold - tree.envModel.ClearCost, resources().getCurrentValue(EResource.GOLD));
        Assert.Contains(Singleton<GUIManager>.Instance.getAllSharedRemoveBar(), bar => bar.getBattleMapEntity() == tree);
        double completeTime = tree.getController().getBarHelper().getCompletedTimeSec();
        Assert.True(serverGot(CMD.ClearObstacle, "29"));

        // Waits up to 3000 frames for the tree to leave the map's environment list.
        Assert.True(frames(() => !Singleton<BattleMap>.Instance.getEnvEntities().Contains(tree), 3000));

        Assert.InRange(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() - completeTime, 0, 1.1);
        // Every cell of the footprint, from the tree's cell across its total size, must read
        // TID_NONE. Example: a 2×2 obstacle at (10,20) frees (10,20), (10,21), (11,20) and
        // (11,21).
        Point size = tree.envModel.getTotalSize();
        for (int x = tree.cell.x; x < tree.cell.x + size.x; x++)
            for (int y = tree.cell.y; y < tree.cell.y + size.y; y++)
                Assert.Equal((int)TID.TID_NONE, Singleton<BattleMap>.Instance.map.navGrid.getValue(x, y));
        // ReferenceEquals compares identity directly. The tree may be destroyed by now, and
        // Unity's overloaded == treats a destroyed object as equal to null.
        Assert.DoesNotContain(Singleton<GUIManager>.Instance.getAllSharedRemoveBar(), bar => ReferenceEquals(bar.getBattleMapEntity(), tree));
    }

    [Fact]
    public void finishNowTrainsTheQueueAtOnceAsFarAsTheArmyCampsHaveRoom()
    {
        boot();
        Barrack barrack = entity<Barrack>(13);
        tap(barrack);
        // Eight presses add to barrack 13's existing queue, so it holds more units than the camps
        // have room for, which the next assert requires.
        for (int i = 0; i < 8; i++) press("TrainUnitButton");
        Productions.UnitProduction queue = (Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(13);
        int queued = queue.getUnitInfoController().getCount();
        int room = resources().getMaxValue(EResource.POBLATION) - resources().getCurrentValue(EResource.POBLATION);
        int units = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().getUnitsCount();
        // The expected gem balance is computed before the press, while remainingSec still covers
        // the whole queue.
        int gems = resources().getCurrentValue(EResource.GEMS) - resources().gemsForTime(queue.remainingSec);
        Assert.True(queued > room);

        press("FinishNowButton");

        // Finish Now charges for the whole queue's time but trains only as many units as there is
        // room for. Example: 12 queued with room 5 adds 5 units, fills population and leaves 7
        // queued.
        Assert.Equal(gems, resources().getCurrentValue(EResource.GEMS));
        Assert.True(resources().isFull(EResource.POBLATION));
        Assert.Equal(units + room, Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().getUnitsCount());
        Assert.Equal(queued - room, queue.getUnitInfoController().getCount());
        Assert.True(serverGot(CMD.FinishNowTrainUnit, "13"));

        // After 30 more seconds, tapping cell (70,92) deselects the barrack. The leftover queue
        // hasn't shrunk, production is reported paused, and the camps-full sign is shown.
        frames(900);
        tapCell(new Point(70, 92));
        Assert.False(barrack.getController().isSelected());
        Assert.Equal(queued - room, queue.getUnitInfoController().getCount());
        Assert.True(Singleton<UnitProductionManager>.Instance.isProductionPaused(13));
        Assert.True(barrack.transform.Find("GUI/BarrackProductionTrainFull").gameObject.activeSelf);
    }

    /// <summary>
    /// Yields true only if the child exists, is active and has its sprite renderer enabled. A
    /// missing child gives false instead of throwing.
    /// </summary>
    static bool canUpgradeShown(int id)
    {
        Transform arrow = entity<Building>(id).transform.Find("GUI/CanUpgradeSignal");
        return arrow != null && arrow.gameObject.activeSelf && arrow.GetComponent<SpriteRenderer>().enabled;
    }

    [Fact]
    public void theCanUpgradeArrowShowsOnceTheNextLevelIsAffordable()
    {
        boot();
        Assert.True(canUpgradeShown(8));
        Assert.False(canUpgradeShown(14));
        BuildingResource mine = entity<BuildingResource>(8);
        // With 5 s frames, 300 frames give 1500 s of gold production. Collecting it must lift gold
        // to at least the level-2 spell house's BuildCost, which then shows the arrow on entity
        // 14.
        UnityHost.frameStep = 5f;
        frames(300);
        UnityHost.frameStep = 1f / 30f;

        tap(mine);

        Assert.True(resources().getCurrentValue(EResource.GOLD) >= BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_SPELL_HOUSE, 2).BuildCost);
        Assert.True(canUpgradeShown(14));
    }

    /// <summary>
    /// Selects the entity, opens the upgrade dialog and confirms it from the dialog footer, waiting
    /// five frames after each. It asserts only the taps, not that an upgrade started, so callers
    /// check the outcome.
    /// </summary>
    static void upgradeThroughTheHUD(BattleMapGameEntity building)
    {
        tap(building);
        if (!building.getController().isSelected()) tap(building); // a first tap on a collector with stock collects it
        Assert.True(EventSystem.Tap(GameObject.Find("SharedBuildingGUI/BuildingsButtons/UpgradeButton")));
        frames(5);
        Assert.True(EventSystem.Tap(GameObject.Find("GUIManager/BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/UpgradeButton")));
        frames(5);
    }

    [Fact]
    public void anUpgradeTheTownHallLevelOrTheBuildersDoNotAllowIsRefusedWithItsReason()
    {
        boot();
        ResearchLab lab = entity<ResearchLab>(12);

        // The lab's next level needs a higher town hall. The refusal message is the town hall text
        // with <level> replaced by the next level's TownHallLevel.
        upgradeThroughTheHUD(lab);

        Assert.False(lab.getController().isUpgrading());
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL, new KeyValuePair<string, string>("<level>", lab.buildingModel.getBMNextLevel().TownHallLevel.ToString())), messages());

        // Upgrading collector 9 takes the only free builder, leaving 0. The storage upgrade that
        // follows is refused as builder busy and charges no food, and neither refused upgrade
        // reaches the server.
        upgradeThroughTheHUD(entity<BuildingResource>(9));
        Assert.Equal(0, resources().getCurrentValue(EResource.BUILDER));
        int food = resources().getCurrentValue(EResource.FOOD);
        BuildingResource storage = entity<BuildingResource>(10);
        upgradeThroughTheHUD(storage);

        Assert.False(storage.getController().isUpgrading());
        Assert.Equal(food, resources().getCurrentValue(EResource.FOOD));
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_BUILDER_BUSY), messages());
        Assert.False(serverGot(CMD.UpgradeBuilding, "12"));
        Assert.False(serverGot(CMD.UpgradeBuilding, "10"));
    }

    static Vector3 screen(Vector2 world)
    {
        // Projects a world point on the z = 0 plane to screen pixels through the main camera, so
        // mouse input lands on it.
        return Camera.main.WorldToScreenPoint(new Vector3(world.x, world.y, 0f));
    }

    /// <summary>
    /// Holds the mouse over the entity's center and moves it in four equal steps, one frame each,
    /// by the given number of cells. The button stays down so callers can inspect the drag state.
    /// Subtracting the origin's world position removes any constant offset in the grid conversion,
    /// so by=(2,0) moves the world distance between cells (0,0) and (2,0).
    /// </summary>
    static void drag(BattleMapGameEntity target, Point by)
    {
        Vector2 from = target.getCenter();
        Vector2 to = from + (by.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE) - new Point().gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE));
        Input.mouse(0, true, screen(from));
        UnityHost.runFrame();
        for (int i = 1; i <= 4; i++)
        {
            Input.mousePosition = screen(Vector2.Lerp(from, to, i / 4f));
            UnityHost.runFrame();
        }
    }

    /// <summary>
    /// Lets go of the mouse where the drag left it and runs one frame, which drops the dragged
    /// entity.
    /// </summary>
    static void release()
    {
        Input.mouse(0, false, Input.mousePosition);
        UnityHost.runFrame();
    }

    /// <summary>
    /// Checks whether the target would occupy the given cell. Its collision pivot is shifted from
    /// its current cell to that cell, and the nav grid there must hold its TID. Example: a pivot at
    /// (51,41) for an entity at (50,40) is looked up at (105,41) for cell (104,40).
    /// </summary>
    static bool blocked(BattleMapGameEntity target, Point cell)
    {
        Point pivot = cell + target.calculateAndGetCollisionPivot() - target.cell;
        return Singleton<BattleMap>.Instance.map.navGrid.getValue(pivot.x, pivot.y) == (int)target.getCommonModel().getTID();
    }

    [Fact]
    public void aSelectedBuildingDraggedToFreeCellsMovesThereWithItsSquadAndBackFromCellsTaken()
    {
        boot();
        DefenseArmy army = entity<DefenseArmy>(19);
        Building townHall = entity<Building>(7);
        Point origin = army.cell;
        // Unit offsets from the army's cell are kept so the move can be checked to carry each unit
        // by the same amount.
        List<Point> squad = army.getHoldedUnits().Select(u => u.cell - origin).ToList();
        tap(army);
        Assert.True(army.getController().isSelected());

        // Dragged onto the town hall's cell, the army follows the pointer in the moving-building
        // state. On release it snaps back to its origin, whose cells stay marked.
        drag(army, townHall.cell - origin);
        Assert.Equal(TouchController.TouchState.MOVING_BUILDING, Singleton<TouchController>.Instance.getState());
        Assert.Equal(townHall.cell, army.cell);
        release();
        Assert.Equal(origin, army.cell);
        Assert.True(blocked(army, origin));

        // Dropped on (104,40), the army moves and clears its old cells. It also marks the new
        // ones, keeps the squad's layout and sends MoveBuilding with its ID and cell.
        Point target = new Point(104, 40);
        drag(army, target - origin);
        release();
        Assert.Equal(target, army.cell);
        Assert.False(blocked(army, origin));
        Assert.True(blocked(army, target));
        Assert.Equal(squad, army.getHoldedUnits().Select(u => u.cell - target));
        Assert.True(serverGot(CMD.MoveBuilding, "19,104,40"));

        // Buys an Archer Tower through the shop. Accept is disabled while the tower sits on the
        // town hall's cells and enabled at (120,40). Accepting sends BuyBuilding with the tower's
        // TID and that cell.
        foreach (string button in new[] { "ShopButton", "GUIShop/Dialog/Categories/DefenseCategory", "GUIShopDialog/Dialog/Categories/List/Archer Tower" })
        {
            Assert.True(EventSystem.Tap(GameObject.Find(button)), "no " + button);
            frames(5);
        }
        Button accept = GameObject.Find("SharedBuildingGUI/ConstructionButtons/AcceptButton").GetComponent<Button>();
        Building tower = (Building)Singleton<GUIManager>.Instance.getCurrentEntity();
        Assert.True(accept.interactable);
        drag(tower, townHall.cell - tower.cell);
        release();
        Assert.Equal(townHall.cell, tower.cell);
        Assert.False(accept.interactable);
        drag(tower, new Point(120, 40) - tower.cell);
        release();
        Assert.True(accept.interactable);
        Assert.True(EventSystem.Tap(accept.gameObject));
        Assert.True(serverGot(CMD.BuyBuilding, (int)TID.TID_BUILDING_ARCHER_TOWER + ",120,40"));

        // After the restart, entity 19 must still be at the cell it was moved to.
        start();
        Assert.Equal(target, entity<DefenseArmy>(19).cell);
    }

    static bool buttonShown(string button)
    {
        // transform.Find is used because, unlike GameObject.Find, it also returns inactive
        // children. A hidden button therefore reads false, while a missing one throws on
        // .gameObject.
        return GameObject.Find("SharedBuildingGUI/BuildingsButtons").transform.Find(button).gameObject.activeSelf;
    }

    [Fact]
    public void aBarrackOffersTheUnitsItsLevelUnlocksAndTrainsAndCancelsThem()
    {
        // Adds a level-1 barrack with id 60 at (120,92). It offers Train Unit but not Train
        // Archer, while barrack 13's Train Archer press must succeed.
        boot(servedWith(state => state["bm"]["b"].AsArray().Add(new JsonObject { ["i"] = "60", ["t"] = ((int)TID.TID_BUILDING_BARRACK).ToString(), ["l"] = "1", ["x"] = "120", ["y"] = "92", ["u"] = "0", ["ct"] = "0" })));
        tap(entity<Barrack>(60));
        Assert.True(buttonShown("TrainUnitButton"));
        Assert.False(buttonShown("TrainArcherButton"));

        tap(entity<Barrack>(13));
        UnitModel archer = BaseModel<UnitModel>.getByTID(TID.TID_ARCHER, 1);
        // Counts level-1 archers both queued in barrack 13 and already in the army. An archer
        // finishing training during the test leaves the total unchanged.
        Func<int> archers = () => ((Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(13)).getUnitInfoController().getCount(TID.TID_ARCHER, 1)
            + Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().getUnitInfoController().getCount(TID.TID_ARCHER, 1);
        int food = resources().getCurrentValue(EResource.FOOD);
        int trained = archers();
        press("TrainArcherButton");
        press("TrainArcherButton");
        // Two archers cost twice TrainingCost in food, and cancelling one refunds one cost.
        // Example: 1000 food at a cost of 50 drops to 900, then returns to 950.
        Assert.Equal(food - 2 * archer.TrainingCost, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(trained + 2, archers());
        Assert.True(serverGot(CMD.TrainUnit, "13,90001"));

        press("CancelArcherButton");

        Assert.Equal(food - archer.TrainingCost, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(trained + 1, archers());
        Assert.True(serverGot(CMD.CancelUnitProduction, "13,90001,1"));

        // The charge and the remaining queued archer must survive the restart.
        start();
        Assert.Equal(food - archer.TrainingCost, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(trained + 1, archers());

        // cancelling the last footman of the queue takes its time off the production too
        tap(entity<Barrack>(13));
        Productions.UnitProduction production = (Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(13);
        int footmen = production.getUnitInfoController().getCount(TID.TID_FOOTMAN, 1);
        // remainingSec is read before cancelling. Each cancelled footman must take one footman
        // TrainingTime off it, with 2 as the allowed tolerance.
        float queued = production.remainingSec;
        for (int i = 0; i < footmen; i++) press("CancelUnitButton");
        Assert.Equal(0, production.getUnitInfoController().getCount(TID.TID_FOOTMAN, 1));
        Assert.Equal(queued - footmen * BaseModel<UnitModel>.getByTID(TID.TID_FOOTMAN, 1).TrainingTime, production.remainingSec, 2f);
    }

    [Fact]
    public void aTrapTappedShowsItsBarAndIsUpgradedFromIt()
    {
        boot();
        Trap mine = entity<Trap>(26);
        // The expected balance after paying the level-2 mine's BuildCost is taken before any tap.
        int gold = resources().getCurrentValue(EResource.GOLD) - BaseModel<TrapModel>.getByTID(TID.TID_TRAP_MINE, 2).BuildCost;
        GUIManager gui = Singleton<GUIManager>.Instance;
        tap(mine);
        // The shared name and level HUD elements are picked by the entity they are bound to. The
        // name must be the trap's translated name text.
        Assert.Equal(TextModel.findByNameAndReplaceLbs(mine.trapModel.getNameTID()), Array.Find(gui._sharedBHUDNameText, n => n.getBattleMapEntity() == mine)._bHUDName.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("Level 1", Array.Find(gui._sharedBHUDLevelText, n => n.getBattleMapEntity() == mine)._bHUDLevel.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(buttonShown("UpgradeButton"));

        upgradeThroughTheHUD(mine);

        Assert.Equal(gold, resources().getCurrentValue(EResource.GOLD));
        Assert.True(serverGot(CMD.UpgradeBuilding, "26"));
        // Waits up to 100 frames for the trap to reach level 2. After the restart it must reload
        // at level 2 with the gold still charged.
        Assert.True(frames(() => mine.trapModel.Level == 2, 100));

        start();
        Assert.True(frames(() => entity<Trap>(26).trapModel.Level == 2, 100));
        Assert.Equal(gold, resources().getCurrentValue(EResource.GOLD));
    }

    [Fact]
    public void trainingAUnitShowsItsCancelAndFinishNowButtonsAtOnce()
    {
        // Boots with the served state's ["pq"]["aq"] replaced by an empty array. Barrack 13 then
        // shows neither Cancel nor Finish Now.
        boot(servedWith(state => state["pq"]["aq"] = new JsonArray()));
        tap(entity<Barrack>(13));
        Assert.False(buttonShown("CancelUnitButton"));
        Assert.False(buttonShown("FinishNowButton"));

        press("TrainUnitButton");

        // One press must show both buttons straight away. The archer cancel button stays hidden
        // until an archer is queued.
        Assert.True(buttonShown("CancelUnitButton"));
        Assert.True(buttonShown("FinishNowButton"));
        Assert.False(buttonShown("CancelArcherButton"));

        press("TrainArcherButton");

        Assert.True(buttonShown("CancelArcherButton"));
        Assert.True(serverGot(CMD.TrainUnit, "13,90001"));
    }

    /// <summary>
    /// Taps Accept on the shared confirmation dialog that the Finish Now and Cancel presses are
    /// followed by, then waits five frames.
    /// </summary>
    static void accept()
    {
        Assert.True(EventSystem.Tap(GameObject.Find("BothGUIManager/ConfirmationDialog/Dialog/Footer/AcceptButton")));
        frames(5);
    }

    /// <summary>
    /// Collects the active buttons whose names start with "Research", in child order, so tests
    /// compare exact arrays, order included.
    /// </summary>
    static string[] researchOffered()
    {
        List<string> offered = new List<string>();
        foreach (Transform button in GameObject.Find("SharedBuildingGUI/BuildingsButtons").transform)
            if (button.gameObject.activeSelf && button.name.StartsWith("Research")) offered.Add(button.name);
        return offered.ToArray();
    }

    [Fact]
    public void theLabResearchesWhatItsLevelAllowsPaidOnItsTimerOrAtOnceForGems()
    {
        boot();
        ResearchLab lab = entity<ResearchLab>(12);
        ResearchInfo research = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo();
        // With 1 s frames, waits up to 200 frames for footman research to reach level 2 before the
        // lab is tapped.
        UnityHost.frameStep = 1f;
        Assert.True(frames(() => research.getLevel(TID.TID_FOOTMAN) == 2, 200));
        UnityHost.frameStep = 1f / 30f;
        int food = resources().getCurrentValue(EResource.FOOD);
        tap(lab);
        Assert.Equal(new[] { "ResearchGuardianButton", "ResearchEarthquakeButton" }, researchOffered());

        press("ResearchGuardianButton");

        // Starting a research charges its UpgradeCost in food, hides every research button and
        // shows the lab's time bar. Its completion must fall within a second of 3 hours ahead.
        food -= BaseModel<UnitModel>.getByTID(TID.TID_GUARDIAN, 1).UpgradeCost;
        Assert.Equal(food, resources().getCurrentValue(EResource.FOOD));
        Assert.True(lab.isResearchingOn());
        Assert.Empty(researchOffered());
        GameObject bar = lab.transform.Find("GUI/BHUDResearchLabTimeBar").gameObject;
        Assert.True(bar.activeSelf);
        double completeTime = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(lab.getTimePlanningID()).completeTimeSec;
        Assert.InRange(completeTime - SingletonEntity<GlobalTimePlanner>.Instance.nowSec(), 3 * 3600 - 1, 3 * 3600);
        Assert.True(serverGot(CMD.UpgradeUnit, "12,90015"));
        // At 10 s a frame, 1200 frames cover 12000 s, more than the 10800 s research. The finish
        // may land up to one frame late, hence the 10.1 s bound.
        UnityHost.frameStep = 10f;
        Assert.True(frames(() => research.getLevel(TID.TID_GUARDIAN) == 2, 1200));
        UnityHost.frameStep = 1f / 30f;
        Assert.InRange(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() - completeTime, 0, 10.1);
        Assert.False(bar.activeSelf);
        Assert.Equal(new[] { "ResearchEarthquakeButton" }, researchOffered());

        press("ResearchEarthquakeButton");
        food -= BaseModel<SpellModel>.getByTID(TID.TID_SPELL_EARTH_QUAKE, 1).UpgradeCost;
        // The expected gems assume the Earthquake research lasts 2 hours, priced with
        // gemsForTime(7200). The confirmation dialog must be accepted for Finish Now to pay.
        int gems = resources().getCurrentValue(EResource.GEMS) - resources().gemsForTime(2 * 3600);
        press("FinishNowButton");
        accept();

        Assert.Equal(2, research.getLevel(TID.TID_SPELL_EARTH_QUAKE));
        Assert.False(lab.isResearchingOn());
        Assert.Equal(gems, resources().getCurrentValue(EResource.GEMS));
        Assert.True(serverGot(CMD.UpgradeSpell, "12,30000"));
        Assert.True(serverGot(CMD.FinishNowUpgradeSpell, "12"));

        start();
        // Research info is read afresh from the restarted main player.
        research = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo();
        Assert.Equal(new[] { 2, 2, 2 }, new[] { research.getLevel(TID.TID_FOOTMAN), research.getLevel(TID.TID_GUARDIAN), research.getLevel(TID.TID_SPELL_EARTH_QUAKE) });
        Assert.False(entity<ResearchLab>(12).isResearchingOn());
        Assert.Equal(food, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(gems, resources().getCurrentValue(EResource.GEMS));
    }

    [Fact]
    public void aConstructionOrAClearingIsFinishedNowForGemsOrCancelledForItsCost()
    {
        boot();
        BuildingResource storage = entity<BuildingResource>(15);
        EnvironmentEntity stone = entity<EnvironmentEntity>(31);
        // The expected balance subtracts both remaining timers, entity 15's upgrade and stone 31's
        // clearing, each priced separately. Example: 100 and 30 gems from 500 leave 370.
        int gems = resources().getCurrentValue(EResource.GEMS) - resources().gemsForTime((float)storage.getController().getBarHelper().getRemainingTime())
            - resources().gemsForTime((float)stone.getController().getBarHelper().getRemainingTime());
        tap(storage);
        press("FinishNowButton");
        accept();
        tap(stone);
        press("FinishNowButton");
        accept();

        // Finishing now completes the upgrade at level 2 and removes the stone straight away.
        Assert.False(storage.getController().isUpgrading());
        Assert.Equal(2, storage.buildingModel.Level);
        Assert.DoesNotContain(stone, Singleton<BattleMap>.Instance.getEnvEntities());
        Assert.Equal(gems, resources().getCurrentValue(EResource.GEMS));
        Assert.True(serverGot(CMD.FinishNowBuilding, "15"));
        Assert.True(serverGot(CMD.FinishNowClearing, "31"));

        // Gold is noted before three jobs that are all cancelled: farm 9's upgrade, tree 29's
        // clearing and a new Archer Tower. Each must refund in full for gold to end unchanged.
        int gold = resources().getCurrentValue(EResource.GOLD);
        BuildingResource farm = entity<BuildingResource>(9);
        upgradeThroughTheHUD(farm);
        Assert.True(serverGot(CMD.UpgradeBuilding, "9"));
        press("CancelButton");
        accept();
        Assert.True(serverGot(CMD.CancelConstruction, "9"));
        EnvironmentEntity tree = entity<EnvironmentEntity>(29);
        tap(tree);
        press("RemoveButton");
        Assert.True(serverGot(CMD.ClearObstacle, "29"));
        press("CancelButton");
        accept();
        Assert.True(serverGot(CMD.CancelClearing, "29"));
        foreach (string button in new[] { "ShopButton", "GUIShop/Dialog/Categories/DefenseCategory", "GUIShopDialog/Dialog/Categories/List/Archer Tower" })
        {
            Assert.True(EventSystem.Tap(GameObject.Find(button)), "no " + button);
            frames(5);
        }
        Building tower = (Building)Singleton<GUIManager>.Instance.getCurrentEntity();
        int placedID = tower.getID();
        Assert.True(EventSystem.Tap(GameObject.Find("SharedBuildingGUI/ConstructionButtons/AcceptButton")));
        // Waits up to 300 frames for the placed tower's ID to change after accepting. The cancel
        // command must name the new ID.
        Assert.True(frames(() => tower.getID() != placedID, 300));
        tap(tower);
        press("CancelButton");
        accept();

        Assert.False(farm.getController().isUpgrading());
        Assert.Equal(1, farm.buildingModel.Level);
        Assert.False(tree.getController().isRemoving());
        Assert.DoesNotContain(tower, Singleton<BattleMap>.Instance.getAllBuidings());
        Assert.Equal(gold, resources().getCurrentValue(EResource.GOLD));
        // Both builders are free again once the finished upgrade and the cancelled jobs have
        // released theirs.
        Assert.Equal(2, resources().getCurrentValue(EResource.BUILDER));
        Assert.True(serverGot(CMD.CancelConstruction, tower.getID().ToString()));

        // The restart must keep storage 15 at level 2 and idle, stone 31 gone, and the farm and
        // tree idle. Exactly one Archer Tower must remain, and gold and gems must stay as they
        // were.
        start();
        Assert.Equal(2, entity<BuildingResource>(15).buildingModel.Level);
        Assert.False(entity<BuildingResource>(15).getController().isUpgrading());
        Assert.Null(Singleton<EntityManager>.Instance.getEntityFromID(31));
        Assert.False(entity<BuildingResource>(9).getController().isUpgrading());
        Assert.False(entity<EnvironmentEntity>(29).getController().isRemoving());
        Assert.Single(Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_ARCHER_TOWER));
        Assert.Equal(new[] { gold, gems }, new[] { resources().getCurrentValue(EResource.GOLD), resources().getCurrentValue(EResource.GEMS) });
    }
}
