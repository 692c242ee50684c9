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

public class TutorialTests : IDisposable
{
    Process _server;
    readonly List<string> _serverLines = new List<string>();
    readonly ITestOutputHelper _out;

    static string repository([CallerFilePath] string file = "") { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..")); }

    public TutorialTests(ITestOutputHelper output)
    {
        _out = output;
        Application.dataPath = Path.Combine(repository(), "src", "Assets");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    public void Dispose()
    {
        if (_server != null && !_server.HasExited) _server.Kill();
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

    void startServer()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string dir = AppContext.BaseDirectory;
        string dll = Path.Combine(dir.Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer")), "GameServer.dll");
        if (!File.Exists(dll)) dll = Path.Combine(dir.Replace("GarnoVik.Tests", "GameServer"), "GameServer.dll");
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port) { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        new Thread(() => { string line; while ((line = _server.StandardOutput.ReadLine()) != null) lock (_serverLines) _serverLines.Add(line); }) { IsBackground = true }.Start();
        GameHost.serverAddress = "127.0.0.1:" + port;
    }

    static void tapWorld(Vector2 worldPos)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPos);
        Input.mouse(0, true, screen);
        UnityHost.runFrame();
        Input.mouse(0, false, screen);
        UnityHost.runFrame();
    }

    void dump()
    {
        TutorialDirector d = Singleton<TutorialDirector>.Instance;
        string vis = string.Join(",", GameObject.Find("Tutorial").GetComponentsInChildren<Transform>(false).Select(t => t.name));
        _out.WriteLine("t=" + Time.time + " ev=" + (d.getTutorialBattle().enabled ? d.getTutorialBattle().getCurrentEvent().ToString() : "-") + " text=" + d.getText().GetComponent<TMPro.TextMeshProUGUI>().text + " vis=" + vis + " steps=" + SaveSys.getString("TUTURIAL_STEPS", "0"));
    }

    void dumpMap()
    {
        TutorialDirector d = Singleton<TutorialDirector>.Instance;
        string vis = string.Join(",", GameObject.Find("Tutorial").GetComponentsInChildren<Transform>(false).Select(t => t.name));
        _out.WriteLine("t=" + Time.time + " ev=" + d.getTutorialBigMap().getCurrentEvent() + " text=" + d.getText().GetComponent<TMPro.TextMeshProUGUI>().text + "|" + GameObject.Find("Tutorial/GUI/Images/TextBoxRight/Text")?.GetComponent<TMPro.TextMeshProUGUI>().text + " vis=" + vis + " steps=" + SaveSys.getString("TUTURIAL_STEPS", "0"));
    }

    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    public void exploreResume(int step)
    {
        startServer();
        GameHost.start();
        frames(GameHost.bootFinished, 3000);
        SaveSys.setString("TUTURIAL_STEPS", step.ToString());
        GameHost.start();
        foreach (string scene in new[] { "AttackScene", "ReplayScene" }) if (!UnityHost.hasScene(scene)) { var m = typeof(GameHost).GetMethod("build" + scene, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static); UnityHost.registerScene(scene, () => m.Invoke(null, null)); } // DEV
        frames(() => false, 300);
        _out.WriteLine("boot " + GameHost.bootFinished() + " village " + Singleton<SceneManager>.Instance.isVillage() + " loading " + Singleton<SceneManager>.Instance.isLoadingScene());
        for (int k = 0; k < 6; k++) { frames(() => false, 30); dump(); }
        foreach (var e in UnityHost.exceptions) _out.WriteLine(e.ToString());
    }

    [Fact]
    public void explore()
    {
        startServer();
        GameHost.start();
        foreach (string scene in new[] { "AttackScene", "ReplayScene" }) if (!UnityHost.hasScene(scene)) { var m = typeof(GameHost).GetMethod("build" + scene, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static); UnityHost.registerScene(scene, () => m.Invoke(null, null)); } // DEV
        frames(() => false, 300);
        dump();
        TutorialDirector d = Singleton<TutorialDirector>.Instance;
        TutorialBattle b = d.getTutorialBattle();
        for (int k = 0; k < 6 && b.getCurrentEvent() == TutorialBattle.Events.EVENT1; k++) { EventSystem.Tap(GameObject.Find("Tutorial/GUI/Background")); frames(() => false, 30); dump(); }
        if (b.getCurrentEvent() == TutorialBattle.Events.EVENT2) { EventSystem.Tap(GameObject.Find("SpawnTID_SPELL_EARTH_QUAKE")); frames(() => false, 5); dump(); }
        Vector3 hand = GameObject.Find("Tutorial/WorldGUI/Hand").transform.position;
        _out.WriteLine("hand " + hand + " mana " + Singleton<BattleMap>.Instance.getAttackManager().getAttackItems().getCurrentMana());
        _out.WriteLine("screen " + Camera.main.WorldToScreenPoint(hand) + " size " + Screen.width + "x" + Screen.height + " attack " + Singleton<SceneManager>.Instance.isAttack() + " loading " + Singleton<SceneManager>.Instance.isLoadingScene() + " deploy " + (GameObject.FindObjectOfType<TouchOnBattleMapToDeploy>() != null) + " sel " + Singleton<BattleMap>.Instance.getAttackManager().getAttackItems().getItemSelected() + " tc " + Singleton<TouchController>.Instance.enabled + " cam " + Camera.main.transform.position + " ortho " + Camera.main.orthographicSize);
        tapWorld(hand); frames(() => false, 30); dump();
        var msgs = GameObject.Find("BothGUIManager/Messages"); if (msgs != null) _out.WriteLine("msgs " + string.Join("|", msgs.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text)));
        _out.WriteLine("mana " + Singleton<BattleMap>.Instance.getAttackManager().getAttackItems().getCurrentMana());
        GameObject arrow = GameObject.Find("Tutorial/GUI/Images/arrow");
        _out.WriteLine("arrow " + (arrow == null ? "none" : arrow.transform.position.ToString()) + " icon " + GameObject.Find("SpawnTID_FOOTMAN")?.transform.position);
        EventSystem.Tap(GameObject.Find("SpawnTID_FOOTMAN")); frames(() => false, 5); dump();
        hand = GameObject.Find("Tutorial/WorldGUI/Hand").transform.position;
        _out.WriteLine("hand " + hand);
        for (int k = 0; k < 20; k++) tapWorld(hand);
        frames(() => false, 30); dump();
        frames(() => Singleton<BattleMap>.Instance.getAttackManager().getBattleController().isBattleEnded(), 5000); dump();
        _out.WriteLine("ended " + Singleton<BattleMap>.Instance.getAttackManager().getBattleController().isBattleEnded() + " stars " + Singleton<BattleMap>.Instance.getAttackManager().getBattleController().getBattleInfo().getCurStars());
        AttackGUIManager hud = Singleton<AttackGUIManager>.Instance;
        frames(() => hud.transform.Find("EndDialog").gameObject.activeSelf, 200);
        _out.WriteLine("enddialog " + hud.transform.Find("EndDialog").gameObject.activeSelf);
        EventSystem.Tap(hud.transform.Find("EndDialog/Dialog/Footer/Exit").gameObject);
        frames(() => Singleton<SceneManager>.Instance.isBigMapScene() && Singleton<BigMap>.Instance.bigMapOpen, 600);
        _out.WriteLine("bigmap " + Singleton<SceneManager>.Instance.isBigMapScene());
        for (int k = 0; k < 20; k++) { frames(() => false, 30); dumpMap(); }
        GameObject home = Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject;
        _out.WriteLine("home " + home.activeInHierarchy + " " + home.transform.position + " arrow " + GameObject.Find("Tutorial/GUI/Images/arrow").transform.position);
        EventSystem.Tap(home);
        frames(() => Singleton<SceneManager>.Instance.isVillage() && !Singleton<SceneManager>.Instance.isLoadingScene(), 600);
        _out.WriteLine("village " + Singleton<SceneManager>.Instance.isVillage());
        for (int k = 0; k < 10; k++) { frames(() => false, 30); dump(); }
        for (int k = 0; k < 4 && GameObject.Find("Tutorial/GUI/Background") != null; k++) { EventSystem.Tap(GameObject.Find("Tutorial/GUI/Background")); frames(() => false, 30); dump(); }
        CaravanManager carM = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        _out.WriteLine("arrowWorld " + GameObject.Find("Tutorial/WorldGUI/arrow")?.transform.position);
        foreach (Caravan c in carM.getCaravans()) _out.WriteLine("car " + c.getID() + " pos " + c.transform.position + " moving " + c.isMoving() + " signal " + c.transform.Find("Signal").gameObject.activeSelf);
        Caravan first = carM.getCaravans().First(c => (Vector2)c.transform.position == (Vector2)GameObject.Find("Tutorial/WorldGUI/arrow").transform.position);
        var sig = first.transform.Find("Signal").gameObject;
        _out.WriteLine("tap " + EventSystem.Tap(sig) + " img " + sig.GetComponent<UnityEngine.UI.Image>()?.isActiveAndEnabled + " canClick " + first.canClick() + " treasure " + first.isTreasureCaravan());
        frames(() => false, 5);
        var resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        _out.WriteLine("gold " + resM.getCurrentValue(EResource.GOLD) + "/" + resM.getMaxValue(EResource.GOLD) + " food " + resM.getCurrentValue(EResource.FOOD) + "/" + resM.getMaxValue(EResource.FOOD) + " loot " + string.Join(",", first.getLoots().Select(kv => kv.Key + "=" + kv.Value)));
        var msgs2 = GameObject.Find("BothGUIManager/Messages"); if (msgs2 != null) _out.WriteLine("msgs " + string.Join("|", msgs2.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text)));
        _out.WriteLine("caravans mid " + carM.getCaravans().Count);
        {
            var ev = sig.GetComponent<UnityEngine.UI.Button>().onClick;
            var calls = (System.Collections.IList)typeof(UnityEngine.Events.UnityEventBase).GetField("calls", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ev);
            foreach (var c in calls) { var t = (UnityEngine.Object)c.GetType().GetField("target").GetValue(c); _out.WriteLine("call target " + t + " same " + (t == (UnityEngine.Object)first.gameObject) + " " + (t == (UnityEngine.Object)first)); }
            _out.WriteLine("now " + SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + " timer " + typeof(UIButton).GetField("doubleClickTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null) + " down " + typeof(UIButton).GetField("_buttonDownCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
            _out.WriteLine("interactable " + sig.GetComponent<UnityEngine.UI.Button>().interactable + " active " + sig.GetComponent<UnityEngine.UI.Button>().isActiveAndEnabled);
        }
        carM.clickInCaravan(first); frames(() => false, 5);
        _out.WriteLine("caravans after " + carM.getCaravans().Count + " " + carM.getNumCaravans());
        for (int k = 0; k < 6; k++) { frames(() => false, 30); dump(); }
        for (int k = 0; k < 4 && GameObject.Find("Tutorial/GUI/Background") != null; k++) { EventSystem.Tap(GameObject.Find("Tutorial/GUI/Background")); frames(() => false, 30); dump(); }
        Building barrack = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0];
        _out.WriteLine("handScreen " + GameObject.Find("Tutorial/GUI/Images/Hand")?.transform.position + " barrack " + Camera.main.WorldToScreenPoint(barrack.getCenter()) + " prodOn " + Singleton<UnitProductionManager>.Instance.isProductionOn(barrack.getID()));
        tapWorld(barrack.getCenter());
        for (int k = 0; k < 4; k++) { frames(() => false, 30); dump(); }
        _out.WriteLine("selected " + barrack.getController().isSelected() + " arrow " + GameObject.Find("Tutorial/GUI/Images/arrow")?.transform.position + " buttons " + string.Join(",", GameObject.Find("BuildingsButtons").GetComponentsInChildren<Transform>(false).Select(t => t.name)));
        GameObject trainBtn = GameObject.Find("TrainUnitButton");
        _out.WriteLine("train btn " + (trainBtn != null) + " arrow " + GameObject.Find("Tutorial/GUI/Images/arrow")?.transform.position + " btn " + trainBtn?.transform.position + " food " + Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.FOOD));
        for (int k = 0; k < 10 && SaveSys.getString("TUTURIAL_STEPS", "0") == "2"; k++) { EventSystem.Tap(trainBtn); frames(() => false, 30); }
        var msgs3 = GameObject.Find("BothGUIManager/Messages"); if (msgs3 != null) _out.WriteLine("msgs " + string.Join("|", msgs3.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text)));
        for (int k = 0; k < 4; k++) { frames(() => false, 30); dump(); }
        Building spellHouse = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        var rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        _out.WriteLine("mana " + rm.getCurrentValue(EResource.MANA) + "/" + rm.getMaxValue(EResource.MANA) + " brewing " + (Singleton<UnitProductionManager>.Instance.getProduction(spellHouse.getID()) as Productions.ResourceProduction)?.nResourceUnits);
        tapWorld(spellHouse.getCenter()); frames(() => false, 10);
        GameObject manaBtn = GameObject.Find("TrainManaButton");
        _out.WriteLine("mana btn " + (manaBtn != null) + " arrow " + GameObject.Find("Tutorial/GUI/Images/arrow")?.transform.position + " btn " + manaBtn?.transform.position);
        for (int k = 0; k < 10 && SaveSys.getString("TUTURIAL_STEPS", "0") == "3"; k++) { EventSystem.Tap(manaBtn); frames(() => false, 30); }
        if (msgs3 != null) _out.WriteLine("msgs " + string.Join("|", msgs3.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text)));
        for (int k = 0; k < 6; k++) { frames(() => false, 30); dump(); }
        _out.WriteLine("spellhouse prod " + Singleton<UnitProductionManager>.Instance.isProductionOn(Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0].getID()));
        for (int k = 0; k < 4 && GameObject.Find("Tutorial/GUI/Background") != null; k++) { EventSystem.Tap(GameObject.Find("Tutorial/GUI/Background")); frames(() => false, 30); dump(); }
        _out.WriteLine("arrow " + GameObject.Find("Tutorial/GUI/Images/arrow")?.transform.position + " shop " + GameObject.Find("ShopButton")?.transform.position);
        string[] path = { "ShopButton", "GUIShop/Dialog/Categories/DefenseCategory", "GUIShopDialog/Dialog/Categories/List/Archer Tower", "SharedBuildingGUI/ConstructionButtons/AcceptButton" };
        foreach (string pth in path)
        {
            GameObject go = GameObject.Find(pth);
            _out.WriteLine("tap " + pth + " " + (go != null) + " arrowAt " + GameObject.Find("Tutorial/GUI/Images/arrow")?.transform.position + " go " + go?.transform.position + " ok " + EventSystem.Tap(go));
            frames(() => false, 10);
        }
        for (int k = 0; k < 5; k++) { frames(() => false, 30); dump(); }
        for (int k = 0; k < 4 && GameObject.Find("Tutorial/GUI/Background") != null; k++) { EventSystem.Tap(GameObject.Find("Tutorial/GUI/Background")); frames(() => false, 30); dump(); }
        GameObject dlg = GameObject.Find("Tutorial/GUI/TutorialSetNameDialog");
        _out.WriteLine("dialog " + (dlg != null));
        GameObject field = GameObject.Find("Tutorial/GUI/TutorialSetNameDialog/Dialog/Content/InputField");
        EventSystem.Tap(field);
        field.GetComponent<UnityEngine.UI.InputField>().text = "Bob";
        EventSystem.Tap(GameObject.Find("Tutorial/GUI/TutorialSetNameDialog/Dialog/Content/AcceptButton"));
        for (int k = 0; k < 5; k++) { frames(() => false, 30); _out.WriteLine("t=" + Time.time + " steps " + SaveSys.getString("TUTURIAL_STEPS", "0") + " tut " + (GameObject.Find("Tutorial") != null) + " playing " + Singleton<GameInfo>.Instance.playingTutorial); }
        _out.WriteLine("name " + Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName());
        _out.WriteLine("hud " + string.Join(",", Singleton<GUIManager>.Instance.transform.Find("HUD").GetComponentsInChildren<Transform>(false).Where(t => t.parent != null && (t.parent.name == "Counters" || t.parent.name == "Buttons")).Select(t => t.name)));
        _out.WriteLine("boot " + GameHost.bootFinished() + " scene " + Singleton<SceneManager>.Instance.getCurScene());
        foreach (var e in UnityHost.exceptions) _out.WriteLine(e.ToString());
        lock (_serverLines) foreach (var l in _serverLines) _out.WriteLine("S: " + l);
    }
}
