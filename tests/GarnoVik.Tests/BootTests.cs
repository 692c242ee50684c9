using System;
using System.IO;
using GarnoVik.Game;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void bootsToTheVillageTheServerServes()
    {
        startServer();
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;

        Assert.True(frames(() => GameHost.bootFinished() || GameHost.bootFailed(), 6000));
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

        Assert.True(frames(() => GameHost.bootFinished() || GameHost.bootFailed(), 6000));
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

        Assert.True(frames(GameHost.bootFailed, 3000));
        ModalPanel modal = Singleton<ModalPanel>.Instance;
        Assert.False(string.IsNullOrEmpty(modal.titleText.text));
        GarnoVik.Loading.StartGameFlow firstFlow = Singleton<GarnoVik.Loading.StartGameFlow>.Instance;

        EventSystem.Tap(modal.button.gameObject);
        Assert.True(frames(() => Singleton<GarnoVik.Loading.StartGameFlow>.Instance != firstFlow && Singleton<GarnoVik.Loading.StartGameFlow>.Instance != null, 100));
        Assert.True(frames(GameHost.bootFailed, 3000));
    }
}
