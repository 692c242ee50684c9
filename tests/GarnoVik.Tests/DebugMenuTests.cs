/*
 * Drives the in-game debug menu. Each test boots, loads the debug scene and clicks menu items by
 * label, then checks the scene loaded, the server requests logged and the files the menu wrote.
 * The constructor points Application.dataPath at a temporary copy of the streaming assets, so
 * files written there land in the copy. Saved map names go into _savedMaps so Dispose can delete
 * them before restoring the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarnoVik.Game;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DebugMenuTests : GameTest
{
    /// <summary>
    /// A unique temporary folder per test instance.
    /// </summary>
    readonly string _data = Path.Combine(Path.GetTempPath(), "GarnoVik-debug-" + Guid.NewGuid().ToString("N"));
    readonly List<string> _savedMaps = new List<string>();

    // the files the menu writes go to a copy of the streaming assets
    public DebugMenuTests()
    {
        string assets = Application.dataPath;
        Directory.CreateDirectory(_data);
        // Resources is linked, not copied; every StreamingAssets file is copied, keeping its path
        // relative to the assets folder.
        Directory.CreateSymbolicLink(Path.Combine(_data, "Resources"), Path.Combine(assets, "Resources"));
        foreach (string file in Directory.GetFiles(Path.Combine(assets, "StreamingAssets"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(_data, Path.GetRelativePath(assets, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Application.dataPath = _data;
    }

    /// <summary>
    /// Turns node creation off, deletes each saved map file, removes the temporary folder and
    /// points dataPath back at src/Assets in the repository.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        BigMapNodeCreator.debugOn = false;
        foreach (string map in _savedMaps) File.Delete(mapFile(map));
        Directory.Delete(_data, true);
        Application.dataPath = Path.Combine(Repository, "src", "Assets");
    }

    /// <summary>
    /// Boots, optionally from a state file, then loads the debug scene and gives it two frames.
    /// </summary>
    void bootWithTheMenu(string dataFile = null)
    {
        boot(dataFile);
        GameHost.loadDebugScene();
        frames(2);
    }

    /// <summary>
    /// True once the server log shows GetPlayerGameState answered with 200 for this state ID within
    /// 300 frames; the expected line puts the command number in "c" and the ID in "a".
    /// </summary>
    bool serverSent(string gameStateID)
    {
        string line = "{\"cmd\":{\"c\":\"" + (int)CMD.GetPlayerGameState + "\",\"a\":\"" + gameStateID + "\"}} -> 200";
        return frames(() => { lock (_serverLines) return _serverLines.Exists(l => l.Contains(line)); }, 300);
    }

    static SceneManager scenes { get { return Singleton<SceneManager>.Instance; } }
    static int buildings { get { return Singleton<BattleMap>.Instance.getAllBuidings().Count; } }
    /// <summary>
    /// Waits up to 600 frames until no load is running and the current scene is the village or an
    /// attack, as asked, of the named map.
    /// </summary>
    static bool loaded(string mapName, bool village)
    {
        return frames(() => !scenes.isLoadingScene() && scenes.isVillage() == village && scenes.getCurSceneBattleMapName() == mapName, 600);
    }

    static string mapFile(string mapName) { return OthersPaths.RecentLevelFolderPathWithAssets + mapName + ".json"; }
    /// <summary>
    /// Cell IDs are zero-padded to five digits: cell 4900 is bm_cell_id04900.json.
    /// </summary>
    static string cellFile(int cellID) { return Path.Combine(Application.streamingAssetsPath, "level", "bigmap", "bm_cell_id" + cellID.ToString("00000") + ".json"); }
    static JSONNode cellState(int cellID) { return JSONNode.Parse(File.ReadAllText(cellFile(cellID))); }

    [Fact]
    public void theMapButtonsOpenTheMapsOfTheNPCTableAndTestTheOneEdited()
    {
        bootWithTheMenu();
        Input.pressKey(KeyCode.Escape);
        frames(2);
        menu("New map");
        // New map asks the server for the empty base; the player becomes "empty", the village has
        // no buildings and the menu is editing.
        Assert.True(serverSent(NPCModel.getEmptyBase().Name));
        Assert.True(frames(() => Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID() == "empty", 300));
        Assert.True(loaded(NPCModel.getEmptyBase().Name, true));
        Assert.Equal(0, buildings);
        Assert.True(Singleton<GUIDebugMenu>.Instance.isEditing());

        string mapName = NPCModel.getStartingTutorial().Name;
        menu("MENU");
        menu("Load map");
        // The map is picked by its row index in the NPC table.
        GUI.select(NPCModel.getAllExcelRows().FindIndex(m => m.Name == mapName));
        menu("Load Map");
        Assert.True(loaded(mapName, true));
        Assert.True(serverSent(mapName));
        Assert.Equal(5, buildings);
        Assert.Equal(1f, Time.timeScale);

        // Listed before Test Map, because that item writes the map file.
        _savedMaps.Add(mapName);
        menu("MENU");
        menu("Test Map (Ctrl+T)");
        Assert.True(File.Exists(mapFile(mapName)));
        Assert.True(loaded(mapName, false));
        Assert.True(scenes.isAttack());
        Assert.Equal(5, buildings);
        // The test attack has ten units available.
        Assert.Equal(10, Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().getMoveInfo().unitInfoController.getCount());

        menu("MENU");
        // Cancel Test goes back to the village of the same map.
        menu("Cancel Test");
        Assert.True(loaded(mapName, true));
        Assert.Equal(5, buildings);
    }

    [Fact]
    public void theSaveWindowsSaveTheMapUnderItsNewNameAndTheBigMapNodeInItsCellFile()
    {
        // The served state gets an extra barrack, ID 60 at (120, 92), and a queue for it with "tl"
        // 20 and one entry.
        bootWithTheMenu(servedWith(state =>
        {
            state["bm"]["b"].AsArray().Add(new System.Text.Json.Nodes.JsonObject { ["i"] = "60", ["t"] = ((int)TID.TID_BUILDING_BARRACK).ToString(), ["l"] = "1", ["x"] = "120", ["y"] = "92", ["u"] = "0", ["ct"] = "0" });
            state["pq"]["aq"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"i\": \"60\", \"tl\": \"20\", \"ct\": \"1796000020\", \"q\": [{\"i\": \"61\", \"t\": \"90000\", \"l\": \"1\"}]}"));
        }));
        int villageBuildings = buildings;
        const string mapName = "debug_test_map";
        // Row index of the PVE gold-food node model, to pick in the save window.
        int nodeModel = BigMapNodeModel.getAllExcelRows().FindIndex(m => m.TID == TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A);
        _savedMaps.Add(mapName);
        Func<int> xp = () => Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.EXPERIENCE);
        int xpBefore = xp();
        menu("MENU");
        menu("Save Map As..");
        GUIDebugSaveMapWin saveMapWin = GameObject.Find("GUIDebugMenu").GetComponentInChildren<GUIDebugSaveMapWin>(true);
        Assert.True(saveMapWin.isOpen);
        // Types the name, then picks the node model.
        GUI.type(mapName);
        GUI.select(nodeModel);
        menu("Save");
        Assert.False(saveMapWin.isOpen);
        Assert.True(File.Exists(mapFile(mapName)));
        JSONArray queues = JSONNode.Parse(File.ReadAllText(mapFile(mapName)))["pq"]["aq"].AsArray;
        Assert.Equal(2, queues.Count);
        // Both production queues are saved with time left above zero.
        Assert.All(queues, queue => Assert.True(queue["tl"].AsInt > 0));
        // The NPC row of the new name points at the saved file, and the map then reloads from the
        // server with the same buildings and unchanged experience.
        Assert.Equal(mapFile(mapName), NPCModel.FindByName(mapName).LevelFile);
        Assert.Same(BigMapNodeModel.getAllExcelRows()[nodeModel], saveMapWin.getBigMapNodeModelSel());
        Assert.True(loaded(mapName, true));
        Assert.True(serverSent(mapName));
        Assert.Equal(villageBuildings, buildings);
        Assert.Equal(xpBefore, xp());

        menu("MENU");
        menu("Go To Big map");
        Assert.True(frames(() => scenes.isBigMapScene() && Singleton<BigMap>.Instance.bigMapOpen && Singleton<BigMap>.Instance.getGraph().getNode("pve_gold_1") != null, 600));
        // With node creation on, a press and release on one cell opens the node window.
        BigMapNodeCreator.debugOn = true;
        Point cell = new Point(729, 725);
        Vector3 screen = Camera.main.WorldToScreenPoint(cell.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE));
        Input.mouse(0, true, screen);
        UnityHost.runFrame();
        Input.mouse(0, false, screen);
        UnityHost.runFrame();
        GameObject saveNodeWin = GameObject.Find("BigMapNodeCreator").transform.Find("SaveNodeWin").gameObject;
        Assert.True(saveNodeWin.activeSelf);
        Assert.True(Singleton<BigMap>.Instance.isNodeAt(cell.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE)));
        // The name, then the value saved as "ai".
        GUI.type("Ragnar");
        GUI.type("North");
        menu("Save Node");
        Assert.False(saveNodeWin.activeSelf);
        // The node is written to cell 4900's file with its name, "ai" and its cell under "m", next
        // to the existing pve_gold_1.
        JSONArray nodes = cellState(4900)["n"].AsArray;
        JSONNode saved = nodes.Single(n => n["n"].Value == "Ragnar");
        Assert.Equal("North", saved["ai"].Value);
        Assert.Equal(new[] { "729", "725" }, new[] { saved["m"]["x"].Value, saved["m"]["y"].Value });
        Assert.Contains(nodes, n => n["_id"].Value == "pve_gold_1");
    }

    [Fact]
    public void theBigMapJSONButtonsRewriteTheCellFileOfEverySectorAndTheLocalMapShowsTheGeneratedNodes()
    {
        // Local mode, so the map is read from the cell files the menu writes.
        GameHost.localMode = true;
        start();
        GameHost.loadDebugScene();
        frames(2);
        // One cell file per sector is expected.
        int sectors = Constants.BIG_MAP_SECTOR_TILES_PER_COL * Constants.BIG_MAP_SECTOR_TILES_PER_ROW;
        string bigMapFolder = Path.GetDirectoryName(cellFile(0));
        string open = TID.TID_OPEN_SECTOR_01.ToStringAsInt(), closed = TID.TID_CLOSED_SECTOR_01.ToStringAsInt();
        menu("MENU");
        // Sectors with no nodes are saved closed, as 0 and 4800 are; 4900 stays open and 4901
        // keeps its two nodes.
        menu("Close BigMap Sec with 0 nodes and save it to Json File");
        Assert.Equal(sectors, Directory.GetFiles(bigMapFolder).Length);
        Assert.Equal(closed, cellState(0)["t"].Value);
        Assert.Equal(closed, cellState(4800)["t"].Value);
        Assert.Equal(open, cellState(4900)["t"].Value);
        Assert.Equal(2, cellState(4901)["n"].Count);

        // Clear writes every cell open with an empty node list, except 4900, which keeps only the
        // local player's node.
        menu("Clear BigMap and save it to Json File");
        Assert.Equal(sectors, Directory.GetFiles(bigMapFolder).Length);
        foreach (int cellID in new[] { 0, 4800, 4901, sectors - 1 })
            Assert.Equal("{\"i\":\"" + cellID + "\",\"t\":\"" + open + "\",\"n\":[]}", File.ReadAllText(cellFile(cellID)).Trim());
        Assert.Equal(1, cellState(4900)["n"].Count);
        Assert.Equal("local_player", cellState(4900)["n"][0]["_id"].Value);

        // Generate marks the player's node ID as changed, leaves touch enabled, and gives each
        // cell around 4900 one node, a PVE one in 4801, while 4900 keeps the player.
        menu("Generate rand BigMap & save it to Json File");
        Assert.Equal("1", SaveSys.getString(SaveSys.MAIN_PLAYER_NODE_ID_CHANGED, "0"));
        Assert.True(Singleton<TouchController>.Instance.enabled);
        Assert.Equal("local_player", cellState(4900)["n"][0]["_id"].Value);
        JSONNode generated = cellState(4801)["n"][0];
        Assert.True(BigMapNodeModel.isPVE((TID)generated["t"].AsInt));
        Assert.All(new[] { 4800, 4802, 4899, 4901, 4998, 4999, 5000 }, cellID => Assert.Equal(1, cellState(cellID)["n"].Count));

        // A fresh start opens the map and shows the generated node at the cell its file gives.
        start();
        EventSystem.Tap(GameObject.Find("MapButton"));
        Assert.True(frames(() => Singleton<BigMap>.Instance.bigMapOpen && Singleton<BigMap>.Instance.getGraph().getNodeInfo(generated["_id"].Value) != null, 600));
        Assert.Equal(new Point(generated["m"]["x"].AsInt, generated["m"]["y"].AsInt), Singleton<BigMap>.Instance.getGraph().getNodeInfo(generated["_id"].Value).cell);
    }
}
