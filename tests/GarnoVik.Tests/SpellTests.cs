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

/// <summary>The spells of the deploy bar and the chicken trap, in an attack on the base of data/combat/spells.json.</summary>
public class SpellTests : IDisposable
{
    Process _server;

    static string testsDirectory([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

    public SpellTests()
    {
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

    static void tapCell(Point cell)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE));
        Input.mouse(0, true, screen);
        UnityHost.runFrame();
        Input.mouse(0, false, screen);
        UnityHost.runFrame();
    }

    /// <summary>Boots against the server seeded with the spells base and attacks its big-map node as the player does.</summary>
    void attack()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string dir = AppContext.BaseDirectory;
        string dll = Path.Combine(dir.Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer")), "GameServer.dll");
        if (!File.Exists(dll)) dll = Path.Combine(dir.Replace("GarnoVik.Tests", "GameServer"), "GameServer.dll");
        string data = Path.Combine(testsDirectory(), "data", "combat", "spells.json");
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port + " --data \"" + data + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        new Thread(() => { while (_server.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();

        GameHost.serverAddress = "127.0.0.1:" + port;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;
        Assert.True(frames(GameHost.bootFinished, 6000));
        EventSystem.Tap(GameObject.Find("MapButton"));
        BigMap bigMap = Singleton<BigMap>.Instance;
        Assert.True(frames(() => bigMap.bigMapOpen && bigMap.getGraph().getNodeInfo("pve_combat") != null, 600));
        Vector3 node = Camera.main.WorldToScreenPoint(GridExtensions.gridSpaceToWorldSpace(bigMap.getGraph().getNodeInfo("pve_combat").cell, Constants.BIG_MAP_GRID_SPACE));
        Input.mouse(0, true, node);
        UnityHost.runFrame();
        Input.mouse(0, false, node);
        UnityHost.runFrame();
        EventSystem.Tap(GameObject.Find("AttackButton"));
        AvaliableUnitsSys units = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();
        UnityHost.frameStep = 0.5f;
        Assert.True(frames(() => units.getMoveInfo() != null && units.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest, 2000));
        UnityHost.frameStep = 1f / 30f;
        Vector3 march = Camera.main.WorldToScreenPoint(bigMap.getMovableItemOfMoveInfo(units.getMoveInfo()).transform.position);
        Input.mouse(0, true, march);
        UnityHost.runFrame();
        Input.mouse(0, false, march);
        UnityHost.runFrame();
        EventSystem.Tap(GameObject.Find("PVEMovableItemSelectedGUI/Buttons/BattleButton"));
        Assert.True(frames(() => Singleton<AttackGUIManager>.Instance != null && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
    }

    static BattleMap battleMap { get { return Singleton<BattleMap>.Instance; } }

    /// <summary>The deploy bar's button of the unit or spell, then a tap on the cell of the battle map.</summary>
    static void deploy(TID item, Point cell)
    {
        EventSystem.Tap(Singleton<AttackGUIManager>.Instance.transform.Find("UnitsButtonsManager/List/Spawn" + item).gameObject);
        tapCell(cell);
    }

    static Unit deployUnit(TID unit, Point cell)
    {
        List<Unit> onMap = battleMap.getAttackerTeam().getUnits().Where(u => !u.isSpawning()).ToList();
        deploy(unit, cell);
        return battleMap.getAttackerTeam().getUnits().Single(u => !u.isSpawning() && !onMap.Contains(u));
    }

    static Building building(TID tid) { return battleMap.getAllBuidingsByType(tid)[0]; }

    static List<Unit> onMap(TID unit) { return battleMap.getAttackerTeam().getUnits().Where(u => u.unitModel.TID == unit && !u.isSpawning()).ToList(); }

    /// <summary>Runs the battle for the seconds, half a second a frame.</summary>
    static void seconds(float sec)
    {
        UnityHost.frameStep = 0.5f;
        frames(() => false, (int)(sec * 2));
        UnityHost.frameStep = 1f / 30f;
    }

    [Fact]
    public void summonDogsPutsItsDogsOnTheCellForTheirTime()
    {
        attack();
        SpellModel dogs = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_SUMMON_DOGS, 1);
        Point cell = new Point(30, 150);
        deploy(TID.TID_SPELL_SUMMON_DOGS, cell);
        List<Unit> summoned = onMap(TID.TID_DOG);
        Assert.Equal(dogs.MaxUnits, summoned.Count);
        Assert.All(summoned, dog => Assert.Equal(cell, dog.cell));
        seconds(dogs.UnitDuration - 1);
        Assert.All(summoned, dog => Assert.True(dog.isAlive()));
        seconds(2);
        Assert.All(summoned, dog => Assert.False(dog.isAlive()));
        Assert.False(battleMap.getAttackManager().getBattleController().isBattleEnded());
    }

    [Fact]
    public void undetectableBuildingHidesTheBuildingsAroundTheCellForItsTime()
    {
        attack();
        SpellModel spell = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_UNDETECTABLE_BUILDING, 1);
        Building storage = building(TID.TID_BUILDING_GOLD_STORAGE);
        Building townHall = building(TID.TID_BUILDING_TOWN_HALL);
        deploy(TID.TID_SPELL_UNDETECTABLE_BUILDING, storage.getBlockingPivotCell());
        seconds(spell.StartDelay + 1);
        Assert.False(storage.isDetectable());
        Assert.True(townHall.isDetectable());
        seconds(spell.DurationActive);
        Assert.True(storage.isDetectable());
    }

    [Fact]
    public void attackBuildingSendsTheUnitsAroundAgainstTheBuilding()
    {
        attack();
        Building townHall = building(TID.TID_BUILDING_TOWN_HALL);
        Building storage = building(TID.TID_BUILDING_GOLD_STORAGE);
        Unit savage = deployUnit(TID.TID_SAVAGE, new Point(84, 100));
        deploy(TID.TID_SPELL_ATTACK_BUILDING, new Point(79, 100));
        Assert.True(frames(() => townHall.hitPoints < townHall.buildingModel.Hitpoints, 600));
        Assert.Equal(townHall, savage.getTargetSys().getTarget());
        Assert.Equal(storage.buildingModel.Hitpoints, storage.hitPoints);
    }

    [Fact]
    public void moveToAreaSendsTheUnitsAroundToItsCell()
    {
        attack();
        Unit footman = deployUnit(TID.TID_FOOTMAN, new Point(30, 150));
        Point area = new Point(30, 155);
        deploy(TID.TID_SPELL_MOVE_TO_AREA, area);
        Assert.True(frames(() => footman.cell == area, 600));
    }

    [Fact]
    public void theChickenTrapTurnsTheUnitSteppingOnItIntoAChickenForItsTime()
    {
        attack();
        Trap trap = battleMap.getAllTraps()[0];
        Unit footman = deployUnit(TID.TID_FOOTMAN, new Point(121, 152));
        Assert.True(frames(() => footman.isSpawning(), 300));
        Assert.False(trap.isAlive());
        Unit chicken = onMap(TID.TID_CHICKEN).Single();
        Point chickenCell = chicken.cell;
        Assert.True(TileUtils.insideRangeEllipse(trap.getCenterCell(), 1, 1, chickenCell, 1, 1, trap.trapModel.DamageRadius, Comparation.lessOrEqual));
        seconds(trap.trapModel.Duration - 1);
        Assert.True(chicken.isAlive() && footman.isSpawning() && footman.isAlive());
        Assert.True(frames(() => !footman.isSpawning(), 60));
        Assert.Equal(chickenCell, footman.cell);
        Assert.DoesNotContain(chicken, battleMap.getAttackerTeam().getUnits());
        Assert.Empty(onMap(TID.TID_CHICKEN));
    }
}
