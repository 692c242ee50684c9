/*
 * Drives the big world map end to end through simulated taps, drags and game time. Each test boots
 * the game, opens the map with MapButton, taps nodes and menu buttons, and then reads back the map
 * singleton, the player's data and the socket lines the test server logged. Every wait is a frame
 * loop with a cap, and framesFor turns game seconds into such a loop. The march, recall, boost and
 * base-move tests follow one move through its states GoToDest, WaitAtDest, GoToOrigin and
 * ToBeDestroyed. The last two tests only load the tables and check the duration, boost-cost and
 * sector-scenery rules without a running map.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BigMapTests : GameTest
{
    /// <summary>
    /// Node ID used by the march and menu tests; bootToBigMap waits for it to be in the graph, so
    /// later steps can tap it at once.
    /// </summary>
    const string PveNode = "pve_gold_1";

    /// <summary>
    /// Runs frames until the game clock has moved by the given seconds, capped at 100000 frames;
    /// the result of frames is dropped, so reaching the cap does not fail the test here.
    /// </summary>
    static void framesFor(double seconds)
    {
        double end = now() + seconds;
        frames(() => now() >= end, 100000);
    }

    /// <summary>
    /// Game time in seconds; move times such as completeTime and durationMove are compared against
    /// this clock.
    /// </summary>
    static double now() { return SingletonEntity<GlobalTimePlanner>.Instance.nowSec(); }

    /// <summary>
    /// Boots, taps MapButton and allows 300 frames for the map to open with PveNode in the graph.
    /// </summary>
    void bootToBigMap()
    {
        boot();
        tap(GameObject.Find("MapButton"));
        Assert.True(frames(() => map.bigMapOpen && node(PveNode) != null, 300));
    }

    /// <summary>
    /// Logged lines look like "socket &lt;event&gt; &lt;payload&gt;"; the trailing space keeps one
    /// event name from matching a longer one that starts with it. The list is read under its lock
    /// and copied with ToList, so callers get a snapshot.
    /// </summary>
    List<string> socketEvents(string socketEvent)
    {
        lock (_serverLines) return _serverLines.Where(l => l.StartsWith("socket " + socketEvent + " ")).ToList();
    }

    static BigMap map { get { return Singleton<BigMap>.Instance; } }
    static Player player { get { return Singleton<DataPersistent>.Instance.getMainPlayer(); } }
    static BigMapGraphNode node(string id) { return map.getGraph().getNode(id); }
    /// <summary>
    /// World position of a map cell, through the big-map grid spacing; camera and march positions
    /// are compared against it.
    /// </summary>
    static Vector2 cellPos(Point cell) { return cell.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE); }

    /// <summary>
    /// Moves the camera by dragging the map: each stroke presses on the screen point of a spot up
    /// to orthographicSize world units from the camera toward the target and drags it onto the
    /// camera's own screen point, pulling the view that far. Strokes repeat, at most 20, until the
    /// camera is within 0.01 units; with an orthographic size of 5 a 30-unit trip takes six
    /// strokes.
    /// </summary>
    static void dragCameraTo(Vector2 target)
    {
        for (int stroke = 0; stroke < 20 && Vector2.Distance(Camera.main.transform.position, target) > 0.01f; stroke++)
        {
            Vector2 cam = Camera.main.transform.position;
            // ClampMagnitude keeps the grab point within orthographicSize units of the camera, so
            // for a far target it is still near the view.
            Vector3 start = Camera.main.WorldToScreenPoint(cam + Vector2.ClampMagnitude(target - cam, Camera.main.orthographicSize));
            Vector3 end = Camera.main.WorldToScreenPoint(cam);
            Input.mouse(0, true, start);
            UnityHost.runFrame();
            // Ten intermediate positions, one per frame, so the drag arrives as motion rather than
            // a jump.
            for (int i = 1; i <= 10; i++)
            {
                Input.mousePosition = Vector3.Lerp(start, end, i / 10f);
                UnityHost.runFrame();
            }
            // One still frame at the end point before the button is released.
            UnityHost.runFrame();
            Input.mouse(0, false, end);
            UnityHost.runFrame();
        }
    }

    /// <summary>
    /// Buttons live under a "Buttons" child of the menu object; if the menu or button is missing,
    /// Find yields null and the .gameObject access throws.
    /// </summary>
    static GameObject menuButton(string menu, string button) { return GameObject.Find(menu).transform.Find("Buttons/" + button).gameObject; }

    // a moment after the last tap: UIButton ignores a double click
    static void tap(GameObject button)
    {
        // Waits 0.2 game seconds, requires EventSystem.Tap to report a hit, and runs one frame so
        // the tap's handlers have acted before the caller asserts.
        framesFor(0.2);
        Assert.True(EventSystem.Tap(button));
        UnityHost.runFrame();
    }

    /// <summary>
    /// Names of the menu's active buttons, sorted so tests can compare with a fixed list whatever
    /// the sibling order; activeSelf counts a button even under an inactive parent.
    /// </summary>
    static List<string> shownButtons(string menu)
    {
        List<string> shown = new List<string>();
        foreach (Transform button in GameObject.Find(menu).transform.Find("Buttons"))
            if (button.gameObject.activeSelf) shown.Add(button.name);
        shown.Sort();
        return shown;
    }

    /// <summary>
    /// Single fails the test unless exactly one movable item exists afterwards, so this must run
    /// with no other move on the map.
    /// </summary>
    MovableItem sendTheArmy()
    {
        tapWorld(node(PveNode).getPos());
        tap(menuButton("PVEBigMapNodeSelectedGUI", "AttackButton"));
        return map.getMovableItems().Single();
    }

    [Fact]
    public void theMapButtonOpensTheMapAroundThePlayersNodeAndStreamsItsCellsAsTheCameraMoves()
    {
        boot();
        // Subscribed before the MapButton tap so the first camera load is counted; the wait then
        // requires exactly one full load.
        int allCellsLoaded = 0;
        map.getBigMapRefresh().OnAllCameraCellsDepenLoaded += cellID => allCellsLoaded++;
        tap(GameObject.Find("MapButton"));
        Assert.True(frames(() => map.bigMapOpen && node(PveNode) != null && allCellsLoaded == 1, 300));

        Point home = player.getPlayerInfo().getMapCell();
        Assert.Equal(cellPos(home), (Vector2)Camera.main.transform.position);
        // The first cell-state request asks for nine sector IDs, three rows of three, each row 99
        // after the last: 4800–4802, 4899–4901 and 4998–5000.
        string[] window = { "4800", "4801", "4802", "4899", "4900", "4901", "4998", "4999", "5000" };
        // Split(' ')[2] is the payload after "socket" and the event name, so this works only while
        // the JSON array has no spaces.
        Assert.Equal("[\"" + string.Join("\",\"", window) + "\"]", socketEvents("GetBigMapCellState").Single().Split(' ')[2]);
        Assert.Equal(home, node(player.getPlayerInfo().getPlayerID()).getBigMapNodeInfo().cell);
        BigMapGraphNode borin = node("pvp_borin");
        Assert.Equal(new Point(721, 722), borin.getBigMapNodeInfo().cell);
        Assert.Equal("Borin", borin.transform.Search<TextMeshProUGUI>("NameText").text);
        Assert.Equal("2", borin.transform.Search<TextMeshPro>("LevelText").text);
        Assert.Equal("3", node("pvp_sigrun").transform.Search<TextMeshPro>("LevelText").text);
        // pve_gold_2 is not in the graph until the camera moves.
        Assert.False(map.getGraph().isRepresented("pve_gold_2"));

        dragCameraTo(cellPos(new Point(745, 731)));

        Assert.True(frames(() => map.getGraph().isRepresented("pve_gold_2"), 100));
        Assert.Equal(new Point(745, 731), node("pve_gold_2").getBigMapNodeInfo().cell);
        Assert.True(frames(() => socketEvents("GetBigMapCellState").Count == 2, 100));
        // The second request asks only for 4803, 4902 and 5001, one past the right end of each row
        // of the first window (4802, 4901, 5000); cells already loaded are not asked for again.
        Assert.Equal("[\"4803\",\"4902\",\"5001\"]", socketEvents("GetBigMapCellState")[1].Split(' ')[2]);
    }

    [Fact]
    public void aTapOnANodeOpensItsMenuAndTheHomeButtonOfThePlayersNodeGoesBackToTheVillage()
    {
        bootToBigMap();

        tapWorld(node(PveNode).getPos());
        Assert.True(node(PveNode).isSelected());
        // A selected PVE node offers exactly Attack and Scout.
        Assert.Equal(new List<string> { "AttackButton", "ScoutButton" }, shownButtons("PVEBigMapNodeSelectedGUI"));

        // Tapping the player's own node deselects the PVE node, and the same menu then shows only
        // HomeButton.
        tapWorld(node(player.getPlayerInfo().getPlayerID()).getPos());
        Assert.False(node(PveNode).isSelected());
        Assert.Equal(new List<string> { "HomeButton" }, shownButtons("PVEBigMapNodeSelectedGUI"));

        tap(menuButton("PVEBigMapNodeSelectedGUI", "HomeButton"));
        // HomeButton returns to the village scene and closes the map.
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isVillage(), 100));
        Assert.False(map.bigMapOpen);
    }

    [Fact]
    public void theArmySentToAPveNodeMarchesThereInItsTimeWaitsAndComesHome()
    {
        bootToBigMap();
        // Units ready to attack before sending; every one of them must go with the march.
        int units = player.getAttackAvaliableUnitsSys().getUnitsCount();

        MovableItem march = sendTheArmy();
        BigMapMoveInfo move = march.getMoveInfo();
        Assert.True(frames(() => socketEvents("DebugCreateMove").Count == 1, 100));
        // The logged DebugCreateMove line carries the move's ID under key "i".
        Assert.Contains("\"i\":\"" + move.moveID + "\"", socketEvents("DebugCreateMove")[0]);
        Assert.Equal(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, move.moveTID);
        Assert.Equal(BigMapMoveInfo.MoveState.GoToDest, move.moveState);
        Assert.Equal(units, ((BigMapUnitMoveInfo)move).unitInfoController.getCount());
        // Sent units leave the attack-available pool, and one march button appears in
        // MarchButtons.
        Assert.Equal(0, player.getAttackAvaliableUnitsSys().getUnitsCount());
        Assert.Equal(1, GameObject.Find("MarchButtons").transform.Find("BtnsContainer").childCount);
        // The march is selected after sending, so its menu shows Boost and Recall.
        Assert.Equal(new List<string> { "BoostButton", "RecallButton" }, shownButtons("PVEMovableItemSelectedGUI"));

        Vector2 start = march.getPos();
        // Halfway through the travel time the march is still going and is nearer the node than at
        // the start.
        framesFor(move.durationMove / 2);
        Assert.Equal(BigMapMoveInfo.MoveState.GoToDest, move.moveState);
        Vector2 dest = cellPos(node(PveNode).getBigMapNodeInfo().cell);
        Assert.True(Vector2.Distance(march.getPos(), dest) < Vector2.Distance(start, dest));

        Assert.True(frames(() => move.moveState == BigMapMoveInfo.MoveState.WaitAtDest, 2000));
        // When the state turns to WaitAtDest, completeTime is at most BIG_MAP_MOVE_WAIT_SEC ahead
        // of the clock, with 0.1 s of slack for frame steps.
        Assert.True(move.completeTime - BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC").FloatValue <= now() + 0.1);
        // While it waits, BattleButton takes the place of BoostButton.
        Assert.Equal(new List<string> { "BattleButton", "RecallButton" }, shownButtons("PVEMovableItemSelectedGUI"));

        // After the wait it turns home with comingBack set, then ends in ToBeDestroyed.
        Assert.True(frames(() => move.moveState == BigMapMoveInfo.MoveState.GoToOrigin, 200));
        Assert.True(move.comingBack);
        Assert.True(frames(() => move.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed, 2000));
        HashSet<int> atHome = new HashSet<int>(player.getAttackAvaliableUnitsSys().getUnitInfoController().unitInfos.Select(u => u.ID));
        // Every unit ID of the march must be back among the attack-available units; Subset lets
        // the pool hold others too.
        Assert.Subset(atHome, new HashSet<int>(((BigMapUnitMoveInfo)move).unitInfoController.unitInfos.Select(u => u.ID)));
        Assert.False(player.getAttackAvaliableUnitsSys().unitsSentToAttack());
        Assert.True(frames(() => GameObject.Find("MarchButtons").transform.Find("BtnsContainer").childCount == 0, 10));
    }

    [Fact]
    public void aRecalledMarchTurnsBackFromWhereItIsAndIsHomeAfterTheTimeItHadGone()
    {
        bootToBigMap();
        MovableItem march = sendTheArmy();
        BigMapMoveInfo move = march.getMoveInfo();
        // A third of the travel time passes before the recall.
        framesFor(move.durationMove / 3);
        // Tapping the home node clears the selection, and the first march button then selects the
        // march again.
        tapWorld(node(player.getPlayerInfo().getPlayerID()).getPos());
        Assert.False(march.isSelected());
        tap(GameObject.Find("MarchButtons").transform.Find("BtnsContainer").GetChild(0).gameObject);
        Assert.True(march.isSelected());
        Vector2 turnedAt = march.getPos();
        // elapsedMove is the time already spent going out; the way back must take the same time.
        double gone = move.elapsedMove;

        tap(menuButton("PVEMovableItemSelectedGUI", "RecallButton"));

        Assert.True(frames(() => socketEvents("DebugRecallMove").Count == 1, 100));
        Assert.True(move.comingBack);
        Assert.Equal(BigMapMoveInfo.MoveState.GoToOrigin, move.moveState);
        // The march turns where it stands, within 0.2 units.
        Assert.True(Vector2.Distance(turnedAt, march.getPos()) < 0.2f);
        // A march recalled 10 s into its trip is home 10 s later: completeTime equals now plus the
        // time gone, within 0.2 s.
        Assert.Equal(now() + gone, move.completeTime, 0.2);
        Assert.True(frames(() => move.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed, 2000));
    }

    [Fact]
    public void aBoostPaidInGemsShortensTheMarch()
    {
        bootToBigMap();
        MovableItem march = sendTheArmy();
        BigMapMoveInfo move = march.getMoveInfo();
        // Deselect through the home node, then tap the march's own position to select it.
        tapWorld(node(player.getPlayerInfo().getPlayerID()).getPos());
        tapWorld(march.getPos());
        Assert.True(march.isSelected());
        // Gems, cost, arrival and duration are read before the boost to compare with afterwards.
        int gems = player.getResourceM().getCurrentValue(EResource.GEMS);
        int cost = move.getBigMapMoveInfoCost();
        double arrival = move.completeTime;
        float duration = move.durationMove;

        tap(menuButton("PVEMovableItemSelectedGUI", "BoostButton"));

        Assert.Equal(gems - cost, player.getResourceM().getCurrentValue(EResource.GEMS));
        float boost = BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BOOST").FloatValue;
        // durationMove is scaled by BIG_MAP_MOVE_BOOST and completeTime moves earlier by the time
        // saved; with a factor of 0.5 a 30 s march becomes 15 s and arrives 15 s sooner.
        Assert.Equal(duration * boost, move.durationMove, 3);
        Assert.Equal(arrival - duration * (1 - boost), move.completeTime, 3);
        Assert.True(frames(() => socketEvents("BoostMove").Count == 1, 100));
        // The BoostMove line sent to the server carries the move ID.
        Assert.Contains(move.moveID.ToString(), socketEvents("BoostMove")[0]);
        Assert.True(frames(() => move.moveState == BigMapMoveInfo.MoveState.WaitAtDest, 2000));
        // Arrival comes more than a second before the unboosted arrival counted without the wait.
        Assert.True(now() < arrival - BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC").FloatValue - 1);
    }

    /// <summary>
    /// Taps a cell and its MoveBaseButton, leaving the confirmation dialog open for accept.
    /// </summary>
    static void askToMoveBaseTo(Point cell)
    {
        tapWorld(cellPos(cell));
        tap(menuButton("PVEBigMapNodeSelectedGUI", "MoveBaseButton"));
    }

    static GUIConfirmationDialog dialog { get { return Singleton<BothGUIManager>.Instance.getConfirmationDialog(); } }

    /// <summary>
    /// Fails if no dialog is visible, then taps its AcceptButton.
    /// </summary>
    static void accept()
    {
        Assert.True(dialog.isVisible());
        tap(dialog.transform.Find("Dialog/Footer/AcceptButton").gameObject);
    }

    [Fact]
    public void theBaseMovesToAFreeCellTheNodeMenuOffers()
    {
        bootToBigMap();
        string playerID = player.getPlayerInfo().getPlayerID();
        // Two cells diagonally from home, asserted empty so the node menu offers only a base move.
        Point free = player.getPlayerInfo().getMapCell() + new Point(2, 2);
        Assert.Null(map.getGraph().getNodeInfo(free));

        tapWorld(cellPos(free));
        Assert.Equal(new List<string> { "MoveBaseButton" }, shownButtons("PVEBigMapNodeSelectedGUI"));
        tap(menuButton("PVEBigMapNodeSelectedGUI", "MoveBaseButton"));
        Assert.Equal("Move your base to (" + free.x + ", " + free.y + ")?", dialog.transform.Find("Dialog/Content/Text").GetComponent<TextMeshProUGUI>().text);
        accept();

        // Accepting creates one base-type move headed for free, and a flag node claims free while
        // it travels.
        BigMapMoveInfo move = map.getMovableItems().Single().getMoveInfo();
        Assert.Equal(TID.TID_BIG_MAP_MOVABLE_BASE, move.moveTID);
        Assert.Equal(free, move.dest);
        Assert.Equal(TID.TID_BIG_MAP_NODE_FLAG, map.getGraph().getNodeInfo(free).model.TID);
        // Expected arrival, taken right after accept.
        double arrival = now() + move.durationMove;

        // When the player's map cell turns to free, the clock must be within 0.2 s of that arrival
        // and the player's node must sit there.
        Assert.True(frames(() => player.getPlayerInfo().getMapCell().Equals(free), 3000));
        Assert.Equal(arrival, now(), 0.2);
        Assert.Equal(playerID, map.getGraph().getNodeInfo(free).ID);
        Assert.Equal(free, node(playerID).getBigMapNodeInfo().cell);
        Assert.True(frames(() => move.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed, 200));
    }

    [Fact]
    public void aBaseMoveBeforeTheCooldownEndsCostsTheGemsOfTheTimeLeft()
    {
        bootToBigMap();
        Point home = player.getPlayerInfo().getMapCell();
        // A first move one cell diagonally, waited out; the next request then comes before the
        // base may move again.
        askToMoveBaseTo(home + new Point(1, 1));
        accept();
        Assert.True(frames(() => player.getPlayerInfo().getMapCell().Equals(home + new Point(1, 1)), 3000));
        int gems = player.getResourceM().getCurrentValue(EResource.GEMS);

        askToMoveBaseTo(home + new Point(-2, 2));
        // The dialog must quote the gem price of the remaining cooldown.
        int price = GlobalsModel.getGemsForTime(player.getBigMapMoveBaseSys().getRemainingColdDownSec());
        Assert.Equal("Your base cannot move yet. Move it now for " + price + " gems?", dialog.transform.Find("Dialog/Content/Text").GetComponent<TextMeshProUGUI>().text);
        // The first accept pays the gems; a second dialog follows, and once it is accepted the
        // newest movable item heads for the new cell.
        accept();
        Assert.Equal(gems - price, player.getResourceM().getCurrentValue(EResource.GEMS));
        accept();

        Assert.Equal(home + new Point(-2, 2), map.getMovableItems().Last().getMoveInfo().dest);
    }

    [Fact]
    public void aMarchTakesTheWholeTilesItCrossesTimesTheSecondsPerTileOfItsKindAndItsBoostCostsByItsLoad()
    {
        loadTables();
        Point origin = new Point(727, 727);
        // The expected tile counts 5, 4 and 2 match the whole part of the straight-line distance:
        // (3, 4) is 5, (3, 3) about 4.24, (2, 2) about 2.83. They are multiplied by 6, 3 and 10
        // seconds per tile for army, scout and base.
        Assert.Equal(5 * 6f, BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, origin, new Point(724, 731)));
        Assert.Equal(4 * 3f, BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT, origin, origin + new Point(3, 3)));
        Assert.Equal(2 * 10f, BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_BASE, origin, origin + new Point(2, 2)));

        // Army boost cost by footman count: 20 gives 5, 80 gives 8, 200 gives 20.
        Assert.Equal(5, boostCost(armyOf(20)));
        Assert.Equal(8, boostCost(armyOf(80)));
        Assert.Equal(20, boostCost(armyOf(200)));
        // A resource caravan carrying 40000 gold and 15000 food costs 10.
        BigMapResourceMoveInfo caravan = new BigMapResourceMoveInfo { moveTID = TID.TID_BIG_MAP_MOVABLE_RESOURCE, goldReward = 40000, foodReward = 15000 };
        BigMapUnitMoveInfo goingHome = armyOf(200);
        goingHome.comingBack = true;
        // A returning army grouped with the caravan costs what the caravan costs, 10, not the 20
        // its own 200 footmen would.
        goingHome.posGroup = BigMapPositionGroup.create(goingHome).add(caravan);
        Assert.Equal(10, boostCost(goingHome));
        Assert.Equal(10, boostCost(caravan));
        // A base move with no load costs 20.
        Assert.Equal(20, boostCost(new BigMapMoveInfo { moveTID = TID.TID_BIG_MAP_MOVABLE_BASE }));
    }

    static int boostCost(BigMapMoveInfo move) { return move.getBigMapMoveInfoCost(); }

    /// <summary>
    /// Footmen with IDs 0 to footmen-1, each at level 1.
    /// </summary>
    static BigMapUnitMoveInfo armyOf(int footmen)
    {
        BigMapUnitMoveInfo army = new BigMapUnitMoveInfo { moveTID = TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, unitInfoController = new UnitInfoController() };
        for (int i = 0; i < footmen; i++) army.unitInfoController.addUnitInfo(i, TID.TID_FOOTMAN, 1);
        return army;
    }

    /// <summary>
    /// Generates one sector's fixed scenery into 225 slots (15 by 15) and keys each placed node's
    /// TID by its cell relative to the sector's lower-left corner, so sectors at different places
    /// can be compared; empty slots are left out.
    /// </summary>
    static Dictionary<Point, TID> scenery(int sectorID, TID sectorTID)
    {
        BigMapNodeInfo[] infos = new BigMapNodeInfo[225];
        BigMapSectorHelper helper = new BigMapSectorHelper(sectorID, infos, BaseModel<BigMapSectorModel>.getByTID(sectorTID, 1));
        helper.generateDeterministicEnv();
        Point sector = sectorID.indxToCell(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        // A sector cell of (1, 1) gives corner (0, 0), and (2, 1) gives (15, 0).
        Point lowerLeft = new Point((sector.x - 1) * 15, (sector.y - 1) * 15);
        return infos.Where(i => i != null).ToDictionary(i => i.cell - lowerLeft, i => i.model.TID);
    }

    [Fact]
    public void sectorsOfTheSameSeedsGetTheSameScenery()
    {
        // An open sector is partly filled and a closed one fills all 225 slots; a sector TID gives
        // the same layout twice in 4900 and again in 4901.
        loadTables();
        Dictionary<Point, TID> open = scenery(4900, TID.TID_OPEN_SECTOR_01);
        Assert.NotEmpty(open);
        Assert.True(open.Count < 225);
        Assert.Equal(open, scenery(4900, TID.TID_OPEN_SECTOR_01));
        Assert.Equal(open, scenery(4901, TID.TID_OPEN_SECTOR_01));
        Dictionary<Point, TID> closed = scenery(4900, TID.TID_CLOSED_SECTOR_01);
        Assert.Equal(225, closed.Count);
        Assert.Equal(closed, scenery(4901, TID.TID_CLOSED_SECTOR_01));
    }
}
