/*
 * Drives the whole game inside the test process against a real GameServer process. Test
 * parallelization is off because each test rewrites process-wide state: Console output, the
 * Application paths and the UnityHost and GameHost statics. The constructor points the game at the
 * source assets and a fresh temporary persistent-data folder, then captures standard output.
 * Dispose kills the server, restores the console and puts the host statics back. A test usually
 * calls boot, which starts the server, points GameHost at it and runs frames until the boot
 * finishes. It then drives input with tapWorld, tapCell, menu and the frames loops, and checks
 * results with mismatches, serverGot and messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The base of the tests that start the game as the host does: each test has its own saves and, once it boots, its own
// server stand-in on a free port, whose printed lines it keeps.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Two folders above this source file, taken from the compile-time caller path, so it holds
    /// wherever the test binaries run from.
    /// </summary>
    protected static readonly string Repository = repository();
    /// <summary>
    /// The GameServer build folder that mirrors the test project's own output folder.
    /// </summary>
    protected static readonly string ServerDirectory = serverDirectory();
    /// <summary>
    /// The server's default game state, which servedWith and the inventory test read as their
    /// baseline.
    /// </summary>
    protected static readonly string ServedGameState = Path.Combine(ServerDirectory, "data", "gamestate.json");
    protected Process _server;
    /// <summary>
    /// Filled by the background reader thread in startServer, so every read and write takes a lock
    /// on it.
    /// </summary>
    protected readonly List<string> _serverLines = new List<string>();
    protected readonly GameLog _gameLog = new GameLog();

    // Debug.Log writes to standard output: the game's log, kept as it goes on to the console
    protected class GameLog : StringWriter
    {
        /// <summary>
        /// Initialized before the constructor body swaps the console, so it holds the writer that
        /// was current before the test, and Dispose restores it.
        /// </summary>
        public readonly TextWriter console = Console.Out;

        /// <summary>
        /// Only this overload echoes to the console; text written through the other Write overloads
        /// stays in the captured log alone.
        /// </summary>
        public override void WriteLine(string line)
        {
            base.WriteLine(line);
            console.WriteLine(line);
        }
    }

    static string repository([CallerFilePath] string file = "") { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..")); }

    /// <summary>
    /// Builds the sibling path by replacing the tests/GarnoVik.Tests segment of the output folder
    /// with the server project's folder. If no GameServer.dll is there, it falls back to replacing
    /// only the project name within the same tree.
    /// </summary>
    static string serverDirectory()
    {
        string dir = AppContext.BaseDirectory;
        string sibling = dir.Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer"));
        return File.Exists(Path.Combine(sibling, "GameServer.dll")) ? sibling : dir.Replace("GarnoVik.Tests", "GameServer");
    }

    /// <summary>
    /// A new GUID folder per test keeps one test's saves and prefs from reaching the next; the log
    /// captures everything printed from here on.
    /// </summary>
    protected GameTest()
    {
        Application.dataPath = Path.Combine(Repository, "src", "Assets");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
        Console.SetOut(_gameLog);
    }

    /// <summary>
    /// Puts back the statics that tests change: attack alters frameStep, and a test may switch on
    /// localMode.
    /// </summary>
    public virtual void Dispose()
    {
        if (_server != null && !_server.HasExited) _server.Kill();
        Console.SetOut(_gameLog.console);
        UnityHost.frameStep = 1f / 30f;
        GameHost.localMode = false;
        UnityHost.reset();
    }

    /// <summary>
    /// Binding port 0 makes the OS pick an unused loopback port, which is read back and released
    /// for the server to take.
    /// </summary>
    protected static int freePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// With no dataFile, no --data argument is passed and the server uses its own data. The first
    /// ReadLine blocks until the server prints its first line, so GameHost is only pointed at a
    /// server that has started. That first line is not kept in _serverLines. The reader thread is a
    /// background thread so it never keeps the test process alive.
    /// </summary>
    protected void startServer(string dataFile = null)
    {
        int port = freePort();
        string data = dataFile == null ? "" : " --data \"" + dataFile + "\"";
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(ServerDirectory, "GameServer.dll") + "\" --port " + port + data) { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        StreamReader output = _server.StandardOutput;
        new Thread(() => { string line; while ((line = output.ReadLine()) != null) lock (_serverLines) _serverLines.Add(line); }) { IsBackground = true }.Start();
        GameHost.serverAddress = "127.0.0.1:" + port;
    }

    protected void boot(string dataFile = null, bool tutorial = false)
    {
        startServer(dataFile);
        start(tutorial);
    }

    /// <summary>
    /// Can run again on a live server without a new boot, restarting the game against the data the
    /// server now holds. It allows up to 6000 frames for the boot to finish.
    /// </summary>
    protected void start(bool tutorial = false)
    {
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = tutorial;
        Assert.True(frames(GameHost.bootFinished, 6000));
    }

    // the CSV tables, loaded as the boot's loading task does, for tests that need only the game's data
    protected static void loadTables()
    {
        // Drives the loader's enumerator to its end synchronously and ignores the progress
        // callback.
        System.Collections.IEnumerator loading = new GarnoVik.Loading.AssetLoaderHelper().loadCSV(p => { });
        while (loading.MoveNext()) { }
    }

    /// <summary>
    /// Edits a parsed copy of the default state and writes it with bigmap.json into a "served"
    /// folder under this test's data path, then returns the path to pass as dataFile. A second call
    /// in one test throws, because File.Copy does not overwrite.
    /// </summary>
    protected static string servedWith(Action<JsonNode> change)
    {
        JsonNode state = JsonNode.Parse(File.ReadAllText(ServedGameState));
        change(state);
        string directory = Path.Combine(Application.persistentDataPath, "served");
        Directory.CreateDirectory(directory);
        File.Copy(Path.Combine(ServerDirectory, "data", "bigmap.json"), Path.Combine(directory, "bigmap.json"));
        File.WriteAllText(Path.Combine(directory, "gamestate.json"), state.ToJsonString());
        return Path.Combine(directory, "gamestate.json");
    }

    // from the village: the big map, the node's attack (or scout) button, the march waits at the node, its battle (or scout) button
    protected static void attack(string nodeID, bool scout = false)
    {
        EventSystem.Tap(GameObject.Find("MapButton"));
        BigMap bigMap = Singleton<BigMap>.Instance;
        Assert.True(frames(() => bigMap.bigMapOpen && bigMap.getGraph().getNodeInfo(nodeID) != null, 600));
        tapWorld(GridExtensions.gridSpaceToWorldSpace(bigMap.getGraph().getNodeInfo(nodeID).cell, Constants.BIG_MAP_GRID_SPACE));
        EventSystem.Tap(GameObject.Find(scout ? "ScoutButton" : "AttackButton"));
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        AvaliableUnitsSys units = scout ? (AvaliableUnitsSys)player.getScoutAvaliableUnitsSys() : player.getAttackAvaliableUnitsSys();
        // At 0.5 s per frame, 2000 frames cover 1000 s of game time, against about 67 s at 1/30.
        // The march can reach the node within the wait, and the normal step comes back before the
        // next taps.
        UnityHost.frameStep = 0.5f;
        Assert.True(frames(() => units.getMoveInfo() != null && units.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest, 2000));
        UnityHost.frameStep = 1f / 30f;
        tapWorld(bigMap.getMovableItemOfMoveInfo(units.getMoveInfo()).transform.position);
        EventSystem.Tap(GameObject.Find("PVEMovableItemSelectedGUI/Buttons/" + (scout ? "ScoutButton" : "BattleButton")));
        Assert.True(frames(() => Singleton<AttackGUIManager>.Instance != null && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
    }

    // from the big map: the player's node, its home button
    protected static void goHome()
    {
        string me = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Assert.True(frames(() => Singleton<BigMap>.Instance.getGraph().getNode(me) != null, 600));
        tapWorld(Singleton<BigMap>.Instance.getGraph().getNode(me).getPos());
        // Runs ten frames so the node's selection GUI is up before its button is looked for.
        frames(() => false, 10);
        EventSystem.Tap(GameObject.Find("PVEBigMapNodeSelectedGUI").transform.Find("Buttons/HomeButton").gameObject);
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isVillage() && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
    }

    /// <summary>
    /// Checks the condition before each frame, so a condition that already holds runs no frame and
    /// returns true. The 1 ms sleep gives the server and the reader thread time between frames. The
    /// result is whether the condition holds after the last frame.
    /// </summary>
    protected static bool frames(Func<bool> until, int maxFrames = 300)
    {
        for (int i = 0; i < maxFrames && !until(); i++)
        {
            UnityHost.runFrame();
            Thread.Sleep(1);
        }
        return until();
    }

    // a click on a button of an IMGUI menu (the debug menu)
    protected static void menu(string label)
    {
        GUI.click(label);
        frames(() => false, 2);
    }

    /// <summary>
    /// Runs exactly count frames, with no condition and no sleep.
    /// </summary>
    protected static void frames(int count)
    {
        for (int i = 0; i < count; i++) UnityHost.runFrame();
    }

    protected string[] mismatches()
    {
        // Picks captured log lines that start with "Error: " and contain either " failed: " or
        // "::".
        return _gameLog.ToString().Split('\n').Where(l => l.StartsWith("Error: ") && (l.Contains(" failed: ") || l.Contains("::"))).ToArray();
    }

    protected bool serverGot(string text)
    {
        lock (_serverLines) return _serverLines.Any(l => l.Contains(text));
    }

    protected bool serverGot(GarnoVik.Game.CMD cmd, string args)
    {
        // Builds the exact command JSON, for example cmd 5 with args "1" gives
        // {"cmd":{"c":"5","a":"1"}}. The match uses Contains, so a server line that carries other
        // text around the JSON still matches. It waits up to 300 frames.
        string line = "{\"cmd\":{\"c\":\"" + (int)cmd + "\",\"a\":\"" + args + "\"}}";
        return frames(() => serverGot(line), 300);
    }

    protected static void tapWorld(Vector2 worldPos)
    {
        // Press and release fall on separate frames, so the game sees a down and then an up at the
        // same screen point.
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPos);
        Input.mouse(0, true, screen);
        UnityHost.runFrame();
        Input.mouse(0, false, screen);
        UnityHost.runFrame();
    }

    protected static void tapCell(Point cell)
    {
        tapWorld(cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE));
    }

    // the texts of the game's messages (BothGUIManager), of the color when given
    protected static string[] messages(Color? color = null)
    {
        // The color must match exactly; a null color returns every message text.
        return GameObject.Find("BothGUIManager/Messages").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Where(t => color == null || t.color == color).Select(t => t.text).ToArray();
    }
}
