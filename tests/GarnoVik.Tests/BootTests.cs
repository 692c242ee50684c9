/*
 * Checks that boot reaches the right village. Against the test server, buildings, traps and
 * scenery must match the served game state cell by cell and fill the navigation grid, and attack
 * and defense units must sit at their buildings. In local mode the same placement check runs
 * against the bundled local_player.json. With no server, boot ends in a connection error whose
 * button starts the flow again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarnoVik.Game;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void bootsToTheVillageTheServerServesOnItsCellsWithTheArmyInItsCamp()
    {
        startServer();
        GameHost.start();
        // The tutorial flag is cleared right after start so the boot is not sent into the
        // tutorial.
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;

        // Waits for either outcome, up to 6000 frames, then requires success, so a failed boot
        // ends the wait early.
        Assert.True(frames(() => GameHost.bootFinished() || GameHost.bootFailed(), 6000));
        Assert.True(GameHost.bootFinished());
        Assert.True(Client.getSocketClientSingleton().IsConnected);
        JSONNode served = assertVillageOf(ServedGameState);
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        // Each cell of every building's and scenery entity's collision footprint, counted from its
        // collision pivot, must hold that entity's TID in the nav grid.
        foreach (BattleMapGameEntity blocker in battleMap.getAllBuidings().Concat<BattleMapGameEntity>(battleMap.getEnvEntities()))
        {
            Point pivot = blocker.calculateAndGetCollisionPivot();
            for (int x = pivot.x; x < pivot.x + blocker.cellsCollW; x++)
                for (int y = pivot.y; y < pivot.y + blocker.cellsCollH; y++)
                    Assert.Equal((int)blocker.getCommonModel().getTID(), battleMap.map.navGrid.getValue(x, y));
        }
        // One attack unit per entry of "au", each registered under its own ID and standing inside
        // its army camp's area.
        IList<Unit> army = battleMap.getAttackerTeam().getUnits();
        Assert.Equal(served["au"].Count, army.Count);
        foreach (Unit unit in army)
        {
            Assert.Same(unit, Singleton<EntityManager>.Instance.getEntityFromID(unit.getID()));
            Assert.Equal(TID.TID_BUILDING_ARMY_CAMP, unit.getBuildingAssociated().getCommonModel().getTID());
            EntityLocalArea camp = EntityLocalArea.create(unit.getBuildingAssociated());
            Assert.InRange(unit.cell.x, camp.lowerLeft.x, camp.topRight.x);
            Assert.InRange(unit.cell.y, camp.lowerLeft.y, camp.topRight.y);
        }
        // The first entry of "du" names its building by "i"; the units associated with that
        // building must number as many as its "is" list.
        JSONNode defense = served["bm"]["du"][0];
        List<Unit> defenders = battleMap.getDefenderTeam().getUnits().Where(u => u.getBuildingAssociated() == Singleton<EntityManager>.Instance.getEntityFromID(defense["i"].AsInt)).ToList();
        Assert.Equal(defense["is"].Count, defenders.Count);
        Assert.All(defenders, unit => Assert.Same(unit, Singleton<EntityManager>.Instance.getEntityFromID(unit.getID())));
    }

    [Fact]
    public void theLocalModeBootsFromTheStreamingAssetsWithoutAServer()
    {
        // A free port with nothing listening, so the village must come from the local files.
        GameHost.serverAddress = "127.0.0.1:" + freePort();
        GameHost.localMode = true;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;

        Assert.True(frames(() => GameHost.bootFinished() || GameHost.bootFailed(), 6000));
        Assert.True(GameHost.bootFinished());
        assertVillageOf(Path.Combine(Application.streamingAssetsPath, "level", "gamestates", "local_player.json"));
    }

    /// <summary>
    /// Parses a game state file and checks the village against it: the building count, then for
    /// each entry of "b", "t" and "e" the entity with that ID stands at its x, y, and buildings
    /// also carry its TID and level. Returns the parsed state for further checks.
    /// </summary>
    static JSONNode assertVillageOf(string gameStateFile)
    {
        JSONNode served = JSONNode.Parse(File.ReadAllText(gameStateFile));
        Assert.Equal(served["bm"]["b"].Count, Singleton<BattleMap>.Instance.getAllBuidings().Count);
        foreach (string kind in new[] { "b", "t", "e" })
            foreach (JSONNode entity in served["bm"][kind].AsArray)
            {
                BattleMapGameEntity placed = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(entity["i"].AsInt);
                Assert.Equal(new Point(entity["x"].AsInt, entity["y"].AsInt), placed.cell);
                if (kind == "b") Assert.Equal(((TID)entity["t"].AsInt, entity["l"].AsInt), (placed.getCommonModel().getTID(), placed.getCommonModel().getLevel()));
            }
        return served;
    }

    [Fact]
    public void withoutAServerTheBootEndsInTheConnectionErrorWhoseButtonReloads()
    {
        // Nothing listens on this port, so the connection fails.
        GameHost.serverAddress = "127.0.0.1:" + freePort();
        GameHost.start();

        Assert.True(frames(GameHost.bootFailed, 3000));
        ModalPanel modal = Singleton<ModalPanel>.Instance;
        Assert.False(string.IsNullOrEmpty(modal.titleText.text));
        GarnoVik.Loading.StartGameFlow firstFlow = Singleton<GarnoVik.Loading.StartGameFlow>.Instance;

        // The modal's button restarts the flow: a new StartGameFlow instance appears, and with
        // still no server it fails again.
        EventSystem.Tap(modal.button.gameObject);
        Assert.True(frames(() => Singleton<GarnoVik.Loading.StartGameFlow>.Instance != firstFlow && Singleton<GarnoVik.Loading.StartGameFlow>.Instance != null, 100));
        Assert.True(frames(GameHost.bootFailed, 3000));
    }
}
