using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GarnoVik.Game;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BootTests : IDisposable
{
    static readonly string ServerDirectory = AppContext.BaseDirectory.Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer"));
    Process _server;

    public BootTests()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    public void Dispose()
    {
        if (_server != null && !_server.HasExited) _server.Kill();
        GameHost.localMode = false;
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

    void startServer(int port)
    {
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(ServerDirectory, "GameServer.dll") + "\" --port " + port) { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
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

    [Fact]
    public void bootsToTheVillageTheServerServes()
    {
        int port = freePort();
        startServer(port);
        GameHost.serverAddress = "127.0.0.1:" + port;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;

        Assert.True(runFrames(() => GameHost.bootFinished() || GameHost.bootFailed(), 6000));
        Assert.True(GameHost.bootFinished());
        Assert.True(Client.getSocketClientSingleton().IsConnected);
        assertVillageOf(Path.Combine(ServerDirectory, "data", "gamestate.json"));
    }

    [Fact]
    public void theLocalModeBootsFromTheStreamingAssetsWithoutAServer()
    {
        GameHost.serverAddress = "127.0.0.1:" + freePort();
        GameHost.localMode = true;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;

        Assert.True(runFrames(() => GameHost.bootFinished() || GameHost.bootFailed(), 6000));
        Assert.True(GameHost.bootFinished());
        assertVillageOf(Path.Combine(Application.streamingAssetsPath, "level", "gamestates", "local_player.json"));
    }

    static void assertVillageOf(string gameStateFile)
    {
        JSONNode served = JSONNode.Parse(File.ReadAllText(gameStateFile));
        JSONArray buildings = served["bm"]["b"].AsArray;
        Assert.Equal(buildings.Count, Singleton<BattleMap>.Instance.getAllBuidings().Count);
        for (int i = 0; i < buildings.Count; i++)
        {
            Building building = (Building)Singleton<EntityManager>.Instance.getEntityFromID(buildings[i]["i"].AsInt);
            Assert.Equal((TID)buildings[i]["t"].AsInt, building.buildingModel.TID);
            Assert.Equal(buildings[i]["l"].AsInt, building.buildingModel.Level);
            Assert.Equal(new Point(buildings[i]["x"].AsInt, buildings[i]["y"].AsInt), building.cell);
        }
        foreach (string kind in new[] { "t", "e" })
        {
            JSONArray entities = served["bm"][kind].AsArray;
            for (int i = 0; i < entities.Count; i++)
                Assert.NotNull(Singleton<EntityManager>.Instance.getEntityFromID(entities[i]["i"].AsInt));
        }
    }

    [Fact]
    public void withoutAServerTheBootEndsInTheConnectionErrorWhoseButtonReloads()
    {
        GameHost.serverAddress = "127.0.0.1:" + freePort();
        GameHost.start();

        Assert.True(runFrames(GameHost.bootFailed, 3000));
        ModalPanel modal = Singleton<ModalPanel>.Instance;
        Assert.False(string.IsNullOrEmpty(modal.titleText.text));
        GarnoVik.Loading.StartGameFlow firstFlow = Singleton<GarnoVik.Loading.StartGameFlow>.Instance;

        EventSystem.Tap(modal.button.gameObject);
        Assert.True(runFrames(() => Singleton<GarnoVik.Loading.StartGameFlow>.Instance != firstFlow && Singleton<GarnoVik.Loading.StartGameFlow>.Instance != null, 100));
        Assert.True(runFrames(GameHost.bootFailed, 3000));
    }
}
