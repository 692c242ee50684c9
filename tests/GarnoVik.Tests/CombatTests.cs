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
    Process _server;
    readonly ITestOutputHelper _out;

    public CombatTests(ITestOutputHelper output)
    {
        _out = output;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    public void Dispose()
    {
        if (_server != null && !_server.HasExited) _server.Kill();
        UnityHost.reset();
    }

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
        string enemy;
        using (HttpClient http = new HttpClient())
            enemy = JSONNode.Parse(http.PostAsync("http://127.0.0.1:" + port + "/api/v1/users/signup", new StringContent("{}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result)["uid"];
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
        BigMapNodeInfo node = bigMap.getGraph().getNodeInfo(enemy);
        _out.WriteLine("node " + node);
        bigMap.setLastVisitedNodeInfo(node);
        UnitInfoController units = new UnitInfoController();
        for (int i = 0; i < 5; i++) units.addUnitInfo(AdminID.getNextValidID(), TID.TID_FOOTMAN, 1);
        int ex = UnityHost.exceptions.Count;
        new BattleMapScenesFlow().goTo(enemy, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), units, 10);
        runFrames(() => false, 300);
        foreach (Exception e in UnityHost.exceptions) _out.WriteLine(e.ToString());
        _out.WriteLine("scene " + Singleton<SceneManager>.Instance.getCurScene().getOpenMode() + " " + Singleton<SceneManager>.Instance.getCurScenePlayerID());
    }
}
