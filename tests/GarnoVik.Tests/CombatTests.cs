using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

public class CombatTests : IDisposable
{
    Process _server;
    readonly ITestOutputHelper _out;

    static string testsDirectory([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

    public CombatTests(ITestOutputHelper output)
    {
        _out = output;
        Application.dataPath = Path.GetFullPath(Path.Combine(testsDirectory(), "..", "..", "src", "Assets"));
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    public void Dispose()
    {
        if (_server != null && !_server.HasExited) _server.Kill();
        UnityHost.frameStep = 1f / 30f;
        UnityHost.reset();
    }

    static bool frames(Func<bool> until, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !until(); i++)
        {
            UnityHost.runFrame();
            Thread.Sleep(1);
        }
        return until();
    }

    static void tapWorld(Vector2 worldPos)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPos);
        Input.mouse(0, true, screen);
        UnityHost.runFrame();
        Input.mouse(0, false, screen);
        UnityHost.runFrame();
    }

    /// <summary>Boots against a server whose data is the village file, and attacks the node of its big map as the player
    /// does: the node, its attack button, the march waits there, the march's battle button.</summary>
    void attack(string village)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string dir = AppContext.BaseDirectory;
        string dll = Path.Combine(dir.Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer")), "GameServer.dll");
        if (!File.Exists(dll)) dll = Path.Combine(dir.Replace("GarnoVik.Tests", "GameServer"), "GameServer.dll");
        string data = Path.Combine(testsDirectory(), "data", "combat", village + ".json");
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port + " --data \"" + data + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        new Thread(() => { while (_server.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();

        GameHost.serverAddress = "127.0.0.1:" + port;
        GameHost.start();
        foreach (string scene in new[] { "AttackScene", "ReplayScene" }) if (!UnityHost.hasScene(scene)) { var m = typeof(GameHost).GetMethod("build" + scene, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static); UnityHost.registerScene(scene, () => m.Invoke(null, null)); } // DEV
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;
        Assert.True(frames(GameHost.bootFinished, 6000));
        EventSystem.Tap(GameObject.Find("MapButton"));
        BigMap bigMap = Singleton<BigMap>.Instance;
        Assert.True(frames(() => bigMap.bigMapOpen && bigMap.getGraph().getNodeInfo("pve_combat") != null, 600));
        tapWorld(GridExtensions.gridSpaceToWorldSpace(bigMap.getGraph().getNodeInfo("pve_combat").cell, Constants.BIG_MAP_GRID_SPACE));
        EventSystem.Tap(GameObject.Find("AttackButton"));
        AvaliableUnitsSys units = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();
        UnityHost.frameStep = 0.5f;
        Assert.True(frames(() => units.getMoveInfo() != null && units.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest, 2000));
        UnityHost.frameStep = 1f / 30f;
        tapWorld(bigMap.getMovableItemOfMoveInfo(units.getMoveInfo()).transform.position);
        EventSystem.Tap(GameObject.Find("PVEMovableItemSelectedGUI/Buttons/BattleButton"));
        Assert.True(frames(() => Singleton<AttackGUIManager>.Instance != null && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
    }

    /// <summary>The deploy bar's button of the unit, then a tap on the cell of the battle map.</summary>
    static void deploy(TID unit, Point cell)
    {
        EventSystem.Tap(Singleton<AttackGUIManager>.Instance.transform.Find("UnitsButtonsManager/List/Spawn" + unit).gameObject);
        tapWorld(GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE));
    }

    void dump(BattleMap map, int f)
    {
        string line = "f" + f + " pct=" + map.getAttackManager().getBattleController().getBattleInfo().getCurPercentageDestroyed();
        foreach (Unit u in map.getAttackerTeam().getUnits()) if (!u.isSpawning()) line += " | " + u.unitModel.Name + u.getID() + "@" + u.cell + " hp" + u.hitPoints;
        foreach (Unit u in map.getDefenderTeam().getUnits()) line += " | D " + u.unitModel.Name + "@" + u.cell + " hp" + u.hitPoints;
        _out.WriteLine(line);
        foreach (Building b in map.getDefenderTeam().getBuildings()) if (b.hitPoints < b.buildingModel.Hitpoints) _out.WriteLine("  B " + b.buildingModel.Name + "@" + b.cell + " hp" + b.hitPoints);
        foreach (Trap t in map.getAllTraps()) _out.WriteLine("  T " + t.trapModel.Name + "@" + t.cell + " " + t.state);
    }

    [Fact]
    public void explore()
    {
        attack("walls");
        BattleMap map = Singleton<BattleMap>.Instance;
        foreach (Exception e in UnityHost.exceptions) _out.WriteLine(e.ToString());
        UnityHost.exceptions.Clear();
        deploy(TID.TID_FOOTMAN, new Point(124, 40));
        deploy(TID.TID_FOOTMAN, new Point(12, 64));
        for (int f = 0; f < 2400; f++)
        {
            UnityHost.runFrame();
            if (f % 90 == 0) dump(map, f);
        }
        foreach (Exception e in UnityHost.exceptions) _out.WriteLine(e.ToString());
    }
}
