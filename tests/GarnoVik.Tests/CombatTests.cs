using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GarnoVik.Game;
using SimpleJSON;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CombatTests : IDisposable
{
    static readonly string ServerDirectory = AppContext.BaseDirectory.Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer")).Replace("GarnoVik.Tests", "GameServer");
    static readonly string TestsDirectory = sourceDirectory();
    Process _server;
    readonly ITestOutputHelper _out;

    public CombatTests(ITestOutputHelper output)
    {
        _out = output;
        Application.dataPath = Path.Combine(TestsDirectory, "..", "..", "src", "Assets");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    public void Dispose()
    {
        if (_server != null && !_server.HasExited) _server.Kill();
        UnityHost.reset();
    }

    static string sourceDirectory([System.Runtime.CompilerServices.CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

    static int freePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static bool runFrames(Func<bool> until, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !until(); i++)
        {
            UnityHost.runFrame();
            Thread.Sleep(1);
        }
        return until();
    }

    /// <summary>Boots the game against a server whose other player (the enemy) is already signed up; its id.</summary>
    string boot()
    {
        int port = freePort();
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(ServerDirectory, "GameServer.dll") + "\" --port " + port) { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        string enemy = "pve_gold_1";
        GameHost.serverAddress = "127.0.0.1:" + port;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;
        runFrames(() => GameHost.bootFinished() || GameHost.bootFailed(), 6000);
        foreach (Exception e in UnityHost.exceptions) _out.WriteLine(e.ToString());
        Assert.True(GameHost.bootFinished());
        return enemy;
    }

    [Fact]
    public void explore()
    {
        string enemy = boot();
        _out.WriteLine("enemy " + enemy);
        BigMap bigMap = Singleton<BigMap>.Instance;
        UnityEngine.EventSystems.EventSystem.Tap(GameObject.Find("MapButton"));
        runFrames(() => bigMap.getGraph().getNodeInfo(enemy) != null, 600);
        foreach (Exception e in UnityHost.exceptions) _out.WriteLine(e.ToString());
        UnityHost.exceptions.Clear();
        BigMapNodeInfo node = bigMap.getGraph().getNodeInfo(enemy);
        _out.WriteLine("node " + node);
        bigMap.setLastVisitedNodeInfo(node);
        UnitInfoController units = new UnitInfoController();
        for (int i = 0; i < 5; i++) units.addUnitInfo(AdminID.getNextValidID(), TID.TID_FOOTMAN, 1);
        int ex = UnityHost.exceptions.Count;
        new BattleMapScenesFlow().goTo(enemy, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), units, 10);
        BattleMap map = Singleton<BattleMap>.Instance;
        runFrames(() => map.getAttackManager() != null && map.getAttackManager().getAttackItems() != null && !Singleton<SceneManager>.Instance.isLoadingScene(), 600);
        foreach (Exception e in UnityHost.exceptions) _out.WriteLine(e.ToString());
        UnityHost.exceptions.Clear();
        AttackItems items = map.getAttackManager().getAttackItems();
        _out.WriteLine("items " + items.getItems().Count);
        for (int k = 0; k < items.getItems().Count; k++) _out.WriteLine("item " + k + " " + items.getItem(k).GetType().Name + " " + items.getItem(k).getTID());
        items.setSelectedIndx(1);
        foreach (Point c in new[] { new Point(20, 40), new Point(22, 40), new Point(24, 40) })
        {
            Point h = GridExtensions.gridSpaceToGridSpace(c.x, c.y, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            _out.WriteLine("cell " + c + " h " + h + " prot " + map.map.isSpawnProtectionArea(h) + " blocked " + map.map.isHrchCellBlocked(h) + " more " + items.getItemSelected().isMoreThanZero() + " sel " + items.isTypeOfSelectedItem(typeof(UnitItem)));
        }
        foreach (Point c in new[] { new Point(20, 40), new Point(22, 40), new Point(24, 40) })
            _out.WriteLine("spawn " + c + " " + map.tryToSpawnUnit(c) + " " + ActionConstraints._currentTIDMsg);
        for (int f = 0; f < 3000; f++)
        {
            UnityHost.runFrame();
            if (f % 150 == 0)
            {
                string line = "f" + f + " pct=" + map.getAttackManager().getBattleController().getBattleInfo().ToString();
                foreach (Unit u in map.getAttackerTeam().getUnits()) line += " | " + u.unitModel.Name + "@" + u.cell + " hp" + u.hitPoints;
                foreach (Unit u in map.getDefenderTeam().getUnits()) line += " | D " + u.unitModel.Name + "@" + u.cell + " hp" + u.hitPoints;
                _out.WriteLine(line);
                int n = 0;
                foreach (Building b in map.getDefenderTeam().getBuildings()) if (b.hitPoints < b.buildingModel.Hitpoints || !b.isAlive()) { line = "  B " + b.buildingModel.Name + "@" + b.cell + " hp" + b.hitPoints; _out.WriteLine(line); n++; }
            }
        }
        foreach (Exception e in UnityHost.exceptions) _out.WriteLine(e.ToString());
    }
}
