using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using GarnoVik.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SocialTests : IDisposable
{
    static readonly string ServerDirectory = AppContext.BaseDirectory
        .Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer"))
        .Replace(Path.Combine("bin", "GarnoVik.Tests"), Path.Combine("bin", "GameServer"));
    Process _server;

    public SocialTests()
    {
        Application.dataPath = Path.GetFullPath(Path.Combine(sourceDirectory(), "..", "..", "src", "Assets"));
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-social-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    static string sourceDirectory([CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }

    public void Dispose()
    {
        UnityHost.frameStep = 1f / 30f;
        if (_server != null && !_server.HasExited) _server.Kill();
        UnityHost.reset();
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

    void boot()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(ServerDirectory, "GameServer.dll") + "\" --port " + port) { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        GameHost.serverAddress = "127.0.0.1:" + port;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;
        Assert.True(runFrames(GameHost.bootFinished, 6000));
    }

    /// <summary>A player's tap, then the frames a button needs before it takes the next one.</summary>
    static void tap(Transform parent, string path)
    {
        EventSystem.Tap(parent.Find(path).gameObject);
        UnityHost.runFrames(5);
    }

    static string[] chatLines()
    {
        Transform list = GameObject.Find("Chat").transform.Find("FullChat/ChatContent/List");
        string[] lines = new string[list.childCount];
        for (int i = 0; i < lines.Length; i++)
            lines[i] = list.GetChild(i).GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text;
        return lines;
    }

    [Fact]
    public void aChatMessageSentComesBackFromTheServerAndIsInTheHistoryOfTheNextStart()
    {
        boot();
        Transform chat = GameObject.Find("Chat").transform;
        tap(chat, "FullChat/ChatBg/ReduceChat");
        tap(chat, "FullChat/EnableArea");
        chat.Find("FullChat/InputField").GetComponent<UnityEngine.UI.InputField>().text = "hello crap village";
        tap(chat, "FullChat/SendButton");

        Assert.True(runFrames(() => chatLines().Length == 1, 500));
        string line = chatLines()[0];
        Assert.Contains("[Aldric]:", line);
        Assert.EndsWith("hello **** village", line);

        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;
        Assert.True(runFrames(() => GameObject.Find("Chat") != null && chatLines().Length == 1, 6000));
        Assert.EndsWith("hello **** village", chatLines()[0]);
    }

    static void tapWorld(Vector2 worldPos)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPos);
        Input.mouse(0, true, screen);
        UnityHost.runFrame();
        Input.mouse(0, false, screen);
        UnityHost.runFrame();
    }

    [Fact]
    public void exploreQuest()
    {
        boot();
        if (!UnityHost.hasScene("QuestGuyScene")) { var m = typeof(GameHost).GetMethod("buildQuestGuyScene", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static); UnityHost.registerScene("QuestGuyScene", () => m.Invoke(null, null)); } // DEV
        EventSystem.Tap(GameObject.Find("MapButton"));
        Assert.True(runFrames(() => Singleton<BigMap>.Instance.bigMapOpen, 100));
        Point me = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
        Point qg = QuestGuy.getClossestCellTo(me);
        Console.WriteLine("me " + me.x + "," + me.y + " qg " + qg.x + "," + qg.y);
        runFrames(() => Singleton<BigMap>.Instance.getGraph().getNodeInfo(qg) != null, 600);
        BigMapNodeInfo info = Singleton<BigMap>.Instance.getGraph().getNodeInfo(qg);
        Console.WriteLine("qg node " + (info == null ? "none" : info.ID + " " + info.model.TID));
        foreach (BigMapNodeInfo n in Singleton<BigMap>.Instance.getGraph().getNodesInfos()) if (n.model.isQuestGuy()) Console.WriteLine("QG at " + n.cell.x + "," + n.cell.y + " " + n.ID);
        Console.WriteLine("qgbutton " + GameObject.Find("QuestGuyButton") + " cam " + Camera.main.transform.position + " qgpos " + GridExtensions.gridSpaceToWorldSpace(qg, Constants.BIG_MAP_GRID_SPACE));
        EventSystem.Tap(GameObject.Find("QuestGuyButton"));
        runFrames(() => false, 60);
        Console.WriteLine("cam " + Camera.main.transform.position);
        for (int k = 0; k < 10 && Singleton<BigMap>.Instance.getGraph().getNode(info.ID) == null; k++) { runFrames(() => false, 30); Console.WriteLine("cam " + Camera.main.transform.position + " repr " + Singleton<BigMap>.Instance.getGraph().isRepresented(info.ID) + " " + (Singleton<BigMap>.Instance.getGraph().getNode(info.ID) != null)); }
        runFrames(() => false, 30);
        tapWorld(Singleton<BigMap>.Instance.getGraph().getNode(info.ID).getPos());
        GameObject scoutButton = GameObject.Find("PVEBigMapNodeSelectedGUI/Buttons/ScoutButton");
        Console.WriteLine("scout button " + (scoutButton != null));
        EventSystem.Tap(scoutButton);
        AvaliableUnitsSys units = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys();
        Console.WriteLine("move " + units.getMoveInfo());
        UnityHost.frameStep = 0.5f;
        Console.WriteLine("arrived " + runFrames(() => units.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest, 2000));
        UnityHost.frameStep = 1f / 30f;
        MovableItem march = Singleton<BigMap>.Instance.getMovableItemOfMoveInfo(units.getMoveInfo());
        tapWorld(march.transform.position);
        EventSystem.Tap(GameObject.Find("PVEMovableItemSelectedGUI/Buttons/ScoutButton"));
        Console.WriteLine("qg scene " + runFrames(() => GameObject.Find("QuestGuyScene") != null && Singleton<SceneManager>.Instance.isQuestGuy() && !Singleton<SceneManager>.Instance.isLoadingScene(), 300));
        runFrames(() => false, 60);
        Transform buttons = GameObject.Find("QuestGuyScene").transform.Find("ChapterInfo/BackgroundWin/Scroll/Buttons");
        foreach (Transform b in buttons) Console.WriteLine("card " + b.Find("Content/TaskText").GetComponent<TMPro.TextMeshProUGUI>().text + " | " + b.Find("Content/StatustText").GetComponent<TMPro.TextMeshProUGUI>().text + " | " + b.Find("Content/RewardText").GetComponent<TMPro.TextMeshProUGUI>().text);
        foreach (Exception e in UnityHost.exceptions) Console.WriteLine("EXC " + e);
    }

    [Fact]
    public void exploreCaravans()
    {
        boot();
        CaravanManager carM = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        Console.WriteLine("caravans " + carM.getCaravans().Count);
        foreach (Caravan c in carM.getCaravans()) Console.WriteLine("car " + c.getID() + " moving " + c.isMoving() + " treasure " + c.isTreasureCaravan() + " signal " + c.transform.Find("Signal").gameObject.activeSelf + " time " + c.transform.Find("TimePlanGUI/TimeText").GetComponent<TMPro.TextMeshProUGUI>().text);
        runFrames(() => false, 150);
        ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        foreach (var kv in resM._maxVal) Console.WriteLine("res " + kv.Key + " " + resM._currentVal[kv.Key] + "/" + kv.Value);
        foreach (Caravan c in carM.getCaravans()) Console.WriteLine("car " + c.getID() + " moving " + c.isMoving() + " treasure " + c.isTreasureCaravan() + " signal " + c.transform.Find("Signal").gameObject.activeSelf + " time " + c.transform.Find("TimePlanGUI/TimeText").GetComponent<TMPro.TextMeshProUGUI>().text);
        foreach (Caravan c in carM.getCaravans()) { EventSystem.Tap(c.transform.Find("Signal").gameObject); UnityHost.runFrames(5); }
        runFrames(() => false, 50);
        Console.WriteLine("gold " + resM.getCurrentValue(EResource.GOLD) + " caravans " + carM.getCaravans().Count + " items " + Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getAllItems().Count);
        foreach (Exception e in UnityHost.exceptions) Console.WriteLine("EXC " + e);
    }
}
