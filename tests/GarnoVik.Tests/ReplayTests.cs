/*
 * Records a battle through real taps, then checks that the battle log lists it and that its
 * replay, fetched from the server, repeats the same commands at the same game times, cells and
 * end, at normal and at quadruple speed. attackAndOpenTheBattleLog does the shared part: it
 * deploys three footmen, an archer and an earthquake on the town hall, ends the battle, and keeps
 * the recorded log and the battle info. It then returns home and opens the log's Attack tab, and
 * viewReplay plays the replay while timing each spawn and the end. A third test has another player
 * fight the player over HTTP, restarts the game, and checks the new-defense alert, the badge and
 * both tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoVik.Replay;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ReplayTests : GameTest
{
    // a moment after the last tap: UIButton ignores a double click
    static void tap(GameObject button)
    {
        frames(() => false, 10);
        Assert.True(EventSystem.Tap(button));
        UnityHost.runFrame();
    }

    /// <summary>
    /// These properties are re-evaluated on each use rather than cached, since the battle, village
    /// and replay scenes come and go within one test.
    /// </summary>
    static AttackGUIManager hud { get { return Singleton<AttackGUIManager>.Instance; } }
    static BattleController battle { get { return Singleton<BattleMap>.Instance.getAttackManager().getBattleController(); } }
    static ReplaySys replaySys { get { return Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys(); } }

    static void tapHUD(string path)
    {
        EventSystem.Tap(hud.transform.Find(path).gameObject);
    }

    static string text(Transform root, string path)
    {
        return root.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    static List<Point> deployedCells()
    {
        // Cells with x below zero belong to units not yet on the map; the rest keep the team's
        // list order, which the replay test compares index by index.
        return Singleton<BattleMap>.Instance.getAttackerTeam().getUnits().Where(u => u.cell.x >= 0).Select(u => u.cell).ToList();
    }

    static readonly Point DeployCell = new Point(20, 25);
    static readonly Point SecondCell = new Point(25, 20);

    ReplayLog attackAndOpenTheBattleLog(out BattleInfo result, out List<Point> cells)
    {
        boot();
        attack("pve_gold_1");
        tapHUD("UnitsButtonsManager/List/SpawnTID_FOOTMAN");
        // Three taps on one cell deploy three footmen, recorded as three SpawnUnit commands. The
        // 90-frame pause puts the archer at a distinct time.
        for (int i = 0; i < 3; i++)
            tapCell(DeployCell);
        frames(() => false, 90);
        tapHUD("UnitsButtonsManager/List/SpawnTID_ARCHER");
        tapCell(SecondCell);
        tapHUD("UnitsButtonsManager/List/SpawnTID_SPELL_EARTH_QUAKE");
        tapCell(Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL)[0].cell);
        frames(() => false, 150);
        // End battle is tapped twice before the cells and the result are read.
        tapHUD("HUD/EndBattleButton");
        tapHUD("HUD/EndBattleButton");
        cells = deployedCells();
        result = battle.getBattleInfo();
        Assert.True(frames(() => hud.transform.Find("EndDialog").gameObject.activeSelf, 100));
        // Waits for the server to print the EndBattle command before the replay is read from the
        // recorder.
        Assert.True(frames(() => serverGot("{\"cmd\":{\"c\":\"" + (int)GarnoVik.Game.CMD.EndBattle + "\""), 300));
        // Serializing and reparsing gives a ReplayLog built from a snapshot of the recorder's
        // replay at this moment.
        ReplayLog recorded = new ReplayLog(SimpleJSON.JSONNode.Parse(replaySys.getMediaRecorder().getLongReplay().ToString()));

        tapHUD("EndDialog/Dialog/Footer/Exit");
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isBigMapScene() && Singleton<BigMap>.Instance.bigMapOpen, 600));
        goHome();
        // the village's clock restarts from the server's time, behind the battle's faster one: taps wait for the double-click guard
        Assert.True(frames(() => EventSystem.Tap(GameObject.Find("BattleLogButton")) && dialog != null, 900));
        tap(dialog.transform.Find("Dialog/Content/Tabs/AttackTab").gameObject);
        return recorded;
    }

    static GUIBattleLogDialog dialog { get { return UnityEngine.Object.FindObjectOfType<GUIBattleLogDialog>(); } }

    /// <summary>
    /// speedTaps taps the speed button before playback: 0 keeps X1 and 2 reaches X4. The handlers
    /// are attached only after the speed taps and removed once the battle ends, because the events
    /// are static and would otherwise outlive the test. The last entry is the end time, so with
    /// four unit spawns and one spell the list has 6 entries, matching the 6 recorded commands.
    /// </summary>
    List<double> viewReplay(ReplayLog recorded, int speedTaps)
    {
        tap(dialog.transform.Find("Dialog/Content/Common/RightContaint/Data/ReplayButton").gameObject);
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isReplay() && !Singleton<SceneManager>.Instance.isLoadingScene() && Singleton<ReplayGUIManager>.Instance != null, 600));
        // The server prints the GetReplay request with this replay's id followed by "-> 200".
        Assert.True(serverGot("{\"cmd\":{\"c\":\"" + (int)GarnoVik.Game.CMD.GetReplay + "\",\"a\":\"" + recorded.getReplayID() + "\"}} -> 200"));
        Assert.Equal("X1", text(hud.transform, "HUD/Buttons/SpeedButton/Text"));
        for (int i = 0; i < speedTaps; i++)
            tap(hud.transform.Find("HUD/Buttons/SpeedButton").gameObject);
        List<double> times = new List<double>();
        UnitDelegate onSpawn = u => times.Add(GlobalTimePlanner.Instance.nowSec());
        SpellDelegate onSpell = s => times.Add(GlobalTimePlanner.Instance.nowSec());
        BattleMapGameEntity.UnitPreSpawnEvent += onSpawn;
        BattleMapGameEntity.SpellSpawnEvent += onSpell;
        Assert.True(frames(() => battle.isBattleEnded(), 3000));
        times.Add(GlobalTimePlanner.Instance.nowSec());
        BattleMapGameEntity.UnitPreSpawnEvent -= onSpawn;
        BattleMapGameEntity.SpellSpawnEvent -= onSpell;
        return times;
    }

    /// <summary>
    /// Compares each entry's offset from the first one, with the actual offset scaled by the
    /// playback speed, within one frame step times the speed. At speed 4 and a 1/30 s step, a
    /// recorded gap of 3.0 s needs a played gap between about 0.717 s and 0.783 s.
    /// </summary>
    static void assertSameTimes(IList<double> expected, IList<double> actual, int speed)
    {
        Assert.Equal(expected.Count, actual.Count);
        for (int i = 1; i < expected.Count; i++)
            Assert.InRange((actual[i] - actual[0]) * speed, expected[i] - expected[0] - UnityHost.frameStep * speed, expected[i] - expected[0] + UnityHost.frameStep * speed);
    }

    [Fact]
    public void anAttackIsRecordedListedInTheBattleLogAndItsReplayPlaysTheSameDeploysAtTheSameTimesToTheSameEnd()
    {
        BattleInfo result;
        List<Point> cells;
        ReplayLog recorded = attackAndOpenTheBattleLog(out result, out cells);
        Assert.Equal(new[] { GarnoVik.Game.CMD.SpawnUnit, GarnoVik.Game.CMD.SpawnUnit, GarnoVik.Game.CMD.SpawnUnit, GarnoVik.Game.CMD.SpawnUnit, GarnoVik.Game.CMD.CastSpell, GarnoVik.Game.CMD.EndBattle },
            recorded.getBattleCMDSeq().Select(c => c.cmd));

        Transform data = dialog.transform.Find("Dialog/Content/Common/RightContaint/Data");
        Assert.Equal(1, dialog.transform.Find("Dialog/Content/Common/LeftContaint/ScrollAttack/List").childCount);
        // The shown percentage is the destroyed fraction times 100 with "%" appended, for example
        // 0.5 gives "50%".
        Assert.Equal(result.getCurPercentageDestroyed() * 100 + "%", text(data, "DamageBg/DamagePercentage"));
        Assert.Equal(result.getCurResourceReward(EResource.GOLD).ToString(), text(data, "Resources/GoldAmount"));
        Assert.Equal(result.getCurResourceReward(EResource.FOOD).ToString(), text(data, "Resources/FoodAmount"));
        Assert.Equal(result.getCurStars() >= 1, data.Find("DamageBg/DamageStars/star01").gameObject.activeSelf);
        // Footmen and the archer make two unit kinds; the earthquake is the one spell.
        Assert.Equal(2, data.Find("UnitList").childCount);
        Assert.Equal(1, data.Find("SpellList").childCount);

        List<double> times = viewReplay(recorded, 0);
        assertSameTimes(recorded.getBattleCMDSeq().Select(c => c.timeStamp).ToList(), times, 1);
        // The replay's total seconds are the span from the first to the last command, rounded up;
        // for example a span of 8.2 s gives 9.
        Assert.Equal((int)Math.Ceiling(recorded.getBattleCMDSeq().Last().timeStamp - recorded.getBattleCMDSeq()[0].timeStamp), battle.getBattleInfo().getTotalSec());
        List<Point> replayed = deployedCells();
        Assert.Equal(cells.Count, replayed.Count);
        // Each replayed unit must stand within one cell of its recorded cell in both x and y.
        for (int i = 0; i < cells.Count; i++)
            Assert.InRange(Math.Max(Math.Abs(cells[i].x - replayed[i].x), Math.Abs(cells[i].y - replayed[i].y)), 0, 1);
        Assert.Equal(result.getCurPercentageDestroyed(), battle.getBattleInfo().getCurPercentageDestroyed());
    }

    [Fact]
    public void theSpeedButtonDoublesThenQuadruplesThePaceOfTheReplay()
    {
        BattleInfo result;
        List<Point> cells;
        ReplayLog recorded = attackAndOpenTheBattleLog(out result, out cells);
        List<double> times = viewReplay(recorded, 2);
        Assert.Equal("X4", text(hud.transform, "HUD/Buttons/SpeedButton/Text"));
        assertSameTimes(recorded.getBattleCMDSeq().Select(c => c.timeStamp).ToList(), times, 4);
    }

    // another player's sign-up, then the end of its battle with the player, who attacked it when attacked is true
    void anotherPlayerFights(string me, bool attacked)
    {
        using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
        {
            string otherID = System.Text.Json.Nodes.JsonNode.Parse(http.GetStringAsync("http://" + GameHost.serverAddress + "/api/v1/users/signup").Result)["uid"].ToString();
            string attackerID = attacked ? me : otherID, defenderID = attacked ? otherID : me;
            string battle = "{\"ai\":\"" + attackerID + "\",\"di\":\"" + defenderID + "\",\"ry\":{\"sry\":{\"i\":\"" + (attacked ? 4243 : 4242) + "\",\"s\":\"2\",\"ex\":\"0\",\"ai\":{\"pi\":{\"pid\":\"" + attackerID
                + "\",\"pn\":\"Raider\",\"l\":\"3\"}},\"dgs\":{\"pi\":{\"pid\":\"" + defenderID + "\",\"pn\":\"Victim\",\"l\":\"2\"}},\"bi\":{\"ts\":{\"st\":\"0\",\"ct\":\"30\"},\"r\":{\"g\":\"120\",\"f\":\"80\"},\"d\":\"0.5\",\"ai\":[]}}}}";
            System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://" + GameHost.serverAddress + "/api/v1/cmd");
            request.Headers.Add("uid", attackerID);
            request.Content = new System.Net.Http.StringContent(new System.Text.Json.Nodes.JsonObject { ["cmd"] = new System.Text.Json.Nodes.JsonObject { ["c"] = ((int)GarnoVik.Game.CMD.EndBattle).ToString(), ["a"] = battle } }.ToJsonString());
            Assert.True(http.SendAsync(request).Result.IsSuccessStatusCode);
        }
    }

    [Fact]
    public void aDefenseMarkedNewRaisesTheAlertAndTheBadgeUntilSeenAndEachTabShowsItsOwnReplay()
    {
        // The badge starts hidden on a fresh player, so it shows later only because of these
        // fights.
        boot();
        string me = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Assert.False(GameObject.Find("BattleLogButton").transform.Find("NotificationBadge").gameObject.activeSelf);
        anotherPlayerFights(me, false);
        anotherPlayerFights(me, true);
        // Restarts the game on the same server without a new boot, so it loads both battles the
        // server now holds.
        start();

        Assert.Equal(me, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
        GUIAlertBattleLog alert = UnityEngine.Object.FindObjectOfType<GUIAlertBattleLog>();
        Assert.True(alert.gameObject.activeSelf);
        Transform list = alert.transform.Find("Dialog/Content/ListContainer/Scroll/List");
        // Only the defense is listed in the alert, with the attacker's name.
        Assert.Equal(1, list.childCount);
        Assert.Equal("Raider", text(list.GetChild(0), "Containt/PlayerNameText"));
        Transform button = GameObject.Find("BattleLogButton").transform;
        Assert.True(button.Find("NotificationBadge").gameObject.activeSelf);
        Assert.Equal("1", text(button, "NotificationText"));

        tap(alert.transform.Find("Dialog/Footer/OkButton").gameObject);
        Assert.False(alert.gameObject.activeSelf);
        // Dismissing the alert sends SetReplaysState with args "0,1", and the test waits for the
        // server to accept it.
        Assert.True(frames(() => serverGot("{\"cmd\":{\"c\":\"" + (int)GarnoVik.Game.CMD.SetReplaysState + "\",\"a\":\"0,1\"}} -> 200"), 100));
        tap(button.gameObject);
        Transform data = dialog.transform.Find("Dialog/Content/Common/RightContaint/Data");
        Assert.Equal("Raider", text(data, "PlayerName"));
        Assert.False(button.Find("NotificationBadge").gameObject.activeSelf);
        // The Attack tab shows the battle the player started, against "Victim".
        tap(dialog.transform.Find("Dialog/Content/Tabs/AttackTab").gameObject);
        Assert.Equal("Victim", text(data, "PlayerName"));
    }
}
