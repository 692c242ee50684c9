/*
 * Drives the running game through its interface and checks both what it shows and what reaches the
 * server, for quests, caravans and chat. Each test boots from a served state, sometimes edited
 * through servedWith, then taps buttons and world points frame by frame. Waits go through frames()
 * with a frame limit. Long in-game waits switch UnityHost.frameStep to half a second and then set
 * it back to 1/30 s. start() restarts the game so a test can check what a new start loads back.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SocialTests : GameTest
{
    /// <summary>
    /// Reads the served clock from meta.s, which is stored as a string, and shifts it, so a test
    /// can set times relative to the served state: plus 60 means a minute after the state was
    /// served, and -60 means a minute before.
    /// </summary>
    static long servedSec(JsonNode state, int plus) { return long.Parse((string)state["meta"]["s"]) + plus; }

    /// <summary>
    /// The command id goes in as its integer value, written as a string. The result stops right
    /// after the args and leaves the quotes and braces open, so it can only ever be the leading
    /// fragment of a full command.
    /// </summary>
    static string command(GarnoVik.Game.CMD cmd, string args = "") { return "{\"cmd\":{\"c\":\"" + (int)cmd + "\",\"a\":\"" + args; }

    // ---- the player's hands ----

    // with the frames a button needs between two taps
    static void tap(GameObject go)
    {
        // The frames before and after give the button its frames between two taps, and the assert
        // fails the test if the tap did not land on anything.
        UnityHost.runFrames(5);
        Assert.True(EventSystem.Tap(go));
        UnityHost.runFrames(5);
    }

    static void tap(Transform parent, string path) { tap(parent.Find(path).gameObject); }

    // A test's clock runs ahead of the server's, and a game state load sets it back to the server's: the buttons then
    // refuse taps until it passes their last click again.
    static bool tapUntil(GameObject go, Func<bool> done)
    {
        // At most 3000 taps with 5 frames each, which is 15000 frames, before giving up. A tap
        // that misses is not asserted here because refused taps are expected.
        for (int i = 0; i < 3000 && !done(); i++)
        {
            EventSystem.Tap(go);
            UnityHost.runFrames(5);
        }
        // Checks done once more so the caller gets false when the loop ran out, and asserts on it.
        return done();
    }

    /// <summary>
    /// Throws if the path is not found or has no TextMeshProUGUI component, so a renamed label
    /// fails loudly.
    /// </summary>
    static string text(Transform parent, string path) { return parent.Find(path).GetComponent<TextMeshProUGUI>().text; }

    // ---- places ----

    static Player player() { return Singleton<DataPersistent>.Instance.getMainPlayer(); }
    static QuestSys quests() { return player().getQuestSys(); }
    static BigMap bigMap() { return Singleton<BigMap>.Instance; }

    static void openBigMap()
    {
        tap(GameObject.Find("MapButton"));
        // Waits until the map is open and no scene is still loading, because tapping during a load
        // can land on the old scene.
        Assert.True(frames(() => bigMap().bigMapOpen && !Singleton<SceneManager>.Instance.isLoadingScene(), 100));
    }

    static BigMapNodeInfo selectTheQuestGuy()
    {
        // Works out the quest guy's cell from the player's own map cell before the button moves
        // the map, so the node can be looked up by cell afterwards.
        Point cell = QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell());
        tap(GameObject.Find("QuestGuyButton"));
        // Waits for both the node info and its node object, because the tap below needs the node's
        // world position, not only its data.
        Assert.True(frames(() => bigMap().getGraph().getNodeInfo(cell) != null && bigMap().getGraph().getNode(bigMap().getGraph().getNodeInfo(cell).ID) != null, 600));
        BigMapNodeInfo questGuy = bigMap().getGraph().getNodeInfo(cell);
        Assert.True(questGuy.model.isQuestGuy());
        // Lets the map settle for 30 frames before the world tap.
        UnityHost.runFrames(30);
        tapWorld(bigMap().getGraph().getNode(questGuy.ID).getPos());
        return questGuy;
    }

    static void enterWhenArrived(AvaliableUnitsSys units, string button)
    {
        // The send tap just before this call must have started a move; otherwise the waits below
        // would dereference a null move.
        Assert.NotNull(units.getMoveInfo());
        // Half-second frames let the travel finish within the 2000-frame limit; the step is put
        // back to 1/30 s before any more taps.
        UnityHost.frameStep = 0.5f;
        Assert.True(frames(() => units.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest, 2000));
        UnityHost.frameStep = 1f / 30f;
        tapWorld(bigMap().getMovableItemOfMoveInfo(units.getMoveInfo()).transform.position);
        tap(GameObject.Find("PVEMovableItemSelectedGUI/Buttons/" + button));
    }

    static Transform meetTheQuestGuy()
    {
        selectTheQuestGuy();
        tap(GameObject.Find("PVEBigMapNodeSelectedGUI/Buttons/ScoutButton"));
        enterWhenArrived(player().getScoutAvaliableUnitsSys(), "ScoutButton");
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isQuestGuy() && GameObject.Find("QuestGuyScene") != null, 300));
        UnityHost.runFrames(30);
        // Returns the scroll that holds the quest cards and the accept button.
        return GameObject.Find("QuestGuyScene").transform.Find("ChapterInfo/BackgroundWin/Scroll");
    }

    static Transform[] questCards(Transform window)
    {
        // Cards come back in the order of their children, which the tests compare position by
        // position.
        return window.Find("Buttons").Cast<Transform>().ToArray();
    }

    // ---- quests ----

    [Fact]
    public void theQuestGuyOffersHisRoundAndTheAcceptedQuestCountsItsActionUntilItsRewardIsClaimed()
    {
        boot();
        openBigMap();
        Transform window = meetTheQuestGuy();
        Transform[] cards = questCards(window);
        // The three offered cards, checked in order; later steps rely on the first card being the
        // footman one.
        Assert.Equal(new[] { "Deploy Footman against Any camps", "Win battles against Any camps", "Steal gold from Player bases" }, cards.Select(c => text(c, "Content/TaskText")));
        Assert.Equal(new[] { "0/10", "0/1", "0/500" }, cards.Select(c => text(c, "Content/StatustText")));
        Assert.Equal(new[] { "5", "5", "20" }, cards.Select(c => text(c, "Content/RewardText")));

        tap(cards[0], "Content/Bg");
        tap(window, "AcceptButton");
        // Accepting leaves the quest guy scene and returns to the big map.
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isBigMapScene() && GameObject.Find("QuestGuyScene") == null, 300));
        Assert.Equal("Deploy Troop", quests().getCurQuest().getName());
        // The args are escaped because they sit inside the outer command string; status "0" is
        // sent for the accepted quest, together with the end of the scout.
        Assert.True(frames(() => serverGot(command(GarnoVik.Game.CMD.DebugQuestStatus, "{\\\"d\\\":\\\"0\\\"")) && serverGot(command(GarnoVik.Game.CMD.EndScout)), 300));

        tap(GameObject.Find("GoToVillage"));
        Assert.True(frames(() => bigMap().getGraph().getNode("pve_gold_1") != null, 300));
        tapWorld(bigMap().getGraph().getNode("pve_gold_1").getPos());
        tap(GameObject.Find("PVEBigMapNodeSelectedGUI/Buttons/AttackButton"));
        enterWhenArrived(player().getAttackAvaliableUnitsSys(), "BattleButton");
        Assert.True(frames(() => Singleton<AttackGUIManager>.Instance != null && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
        Transform attackGUI = Singleton<AttackGUIManager>.Instance.transform;
        tap(attackGUI, "UnitsButtonsManager/List/SpawnTID_FOOTMAN");
        // Three footmen on cells (20,25) to (22,25) count 3 of the 10.
        for (int i = 0; i < 3; i++) tapCell(new Point(20 + i, 25));
        Assert.Equal(3, quests().getCurQuest().getConditions()[0].getValue());
        Assert.Equal("3/10", text(GameObject.Find("QuestLogButton").transform, "TaskInfoCounterText"));
        // Seven more cells bring the count to 10/10, which makes the quest claimable.
        for (int i = 3; i < 10; i++) tapCell(new Point(20 + i, 25));
        Assert.True(quests().isThereAnyQuestToClaim());

        tap(attackGUI, "HUD/EndBattleButton");
        tap(attackGUI, "HUD/EndBattleButton");
        UnityHost.runFrames(30);
        tap(GameObject.Find("Dialog/Footer/Exit"));
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isBigMapScene() && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
        GameObject completed = GameObject.Find("QuestCompletedLogButton");
        Assert.Equal("10/10", text(completed.transform, "TaskInfoCounterText"));
        Transform questDialog = Singleton<GUIManager>.Instance.transform.Find("QuestInfoDialog");
        // The existing clock note on tapUntil is why plain taps are not enough here.
        Assert.True(tapUntil(completed, () => questDialog.gameObject.activeSelf));
        // A completed quest shows no cancel button, only the claim.
        Assert.False(questDialog.Find("Dialog/Footer/CancelQuestButton").gameObject.activeSelf);
        Assert.True(tapUntil(questDialog.Find("Dialog/Footer/ClaimQuestButton").gameObject, () => !questDialog.gameObject.activeSelf));

        Assert.True(quests().isWaitingForNextQuestAvaliable());
        // The next quest is an hour off. The range allows up to ten seconds to pass between the
        // claim and this check.
        Assert.InRange(quests().getQuestGuyHistory().nextQuestAvaliable - SingletonEntity<GlobalTimePlanner>.Instance.nowSec(), 3590, 3600);
        Point questGuyCell = QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell());
        // The reward travels as a resource move that starts at the quest guy's cell. Single fails
        // if there is none or more than one.
        BigMapResourceMoveInfo reward = bigMap().getMovableItems().Select(m => m.getMoveInfo()).OfType<BigMapResourceMoveInfo>().Single(m => m.origin.Equals(questGuyCell));
        // 5 gems, the reward shown on the first card.
        Assert.Equal(5, reward.gemsReward);
        Assert.Equal(player().getPlayerInfo().getMapCell(), reward.dest);
        // After the claim the status goes to "-2", and the reward move's origin coordinates are
        // reported.
        Assert.True(frames(() => serverGot(command(GarnoVik.Game.CMD.DebugQuestStatus, "{\\\"d\\\":\\\"-2\\\"")) && serverGot("\"ox\":\"" + questGuyCell.x + "\",\"oy\":\"" + questGuyCell.y + "\""), 300));
    }

    [Fact]
    public void aQuestCountsOnlyItsActionOnItsSubjectWhileTheNodeIsItsTargetAndKeepsItsCountOverARestart()
    {
        // The served state starts with quest status "0", so Deploy Troop is current without
        // visiting the quest guy.
        boot(servedWith(state => state["qst"]["d"] = "0"));
        Assert.Equal("Deploy Troop", quests().getCurQuest().getName());

        // A different unit, a different action, another action kind, and the right action while
        // triggers are off: none of them may count.
        quests().doAction(QuestContidion.ActionsE.deploy_troop, "Archer", 1);
        quests().doAction(QuestContidion.ActionsE.kill_troop, "Footman", 1);
        quests().doAction(QuestContidion.ActionsE.reach_housing_deployed, string.Empty, 1);
        quests().setTriggerActionsActive(false);
        quests().doAction(QuestContidion.ActionsE.deploy_troop, "Footman", 1);
        quests().setTriggerActionsActive(true);
        Assert.Equal(0, quests().getCurQuest().getConditions()[0].getValue());

        quests().doAction(QuestContidion.ActionsE.deploy_troop, "Footman", 4);
        Assert.Equal(4, quests().getCurQuest().getConditions()[0].getValue());
        Assert.False(quests().isThereAnyQuestToClaim());
        // The new count of 4 is sent to the server as the escaped field c.
        Assert.True(frames(() => serverGot("\\\"c\\\":\\\"4\\\""), 300));

        start();
        Assert.Equal(4, quests().getCurQuest().getConditions()[0].getValue());
        // 4 kept over the restart plus 6 reaches the 10 the quest needs.
        quests().doAction(QuestContidion.ActionsE.deploy_troop, "Footman", 6);
        Assert.True(quests().isThereAnyQuestToClaim());
    }

    [Fact]
    public void whileTheNextQuestIsAwaitedTheQuestGuyTurnsScoutsAwayThenRollsANewRoundForThePlayersLevel()
    {
        // Status "-2" with an empty round and ct a minute after the served time: the quest guy is
        // waiting for the next quest.
        boot(servedWith(state => state["qst"] = new JsonObject { ["r"] = new JsonArray(), ["d"] = "-2", ["c"] = "0", ["ct"] = servedSec(state, 60).ToString() }));
        openBigMap();
        selectTheQuestGuy();
        tap(GameObject.Find("PVEBigMapNodeSelectedGUI/Buttons/ScoutButton"));
        // While waiting, the scout is refused, so no move is started and only a message appears.
        Assert.Null(player().getScoutAvaliableUnitsSys().getMoveInfo());
        Assert.Contains(messages(), m => m.StartsWith("The next quest is available in"));

        UnityHost.frameStep = 0.5f;
        // 300 half-second frames cover 150 s, well past the 60 s wait.
        Assert.True(frames(() => !quests().isWaitingForNextQuestAvaliable(), 300));
        UnityHost.frameStep = 1f / 30f;
        Transform window = meetTheQuestGuy();
        QuestModel[] round = quests().getQuestGuyHistory().questRound;
        Assert.Equal(3, questCards(window).Length);
        Assert.Equal(3, round.Length);
        int level = player().getPlayerInfo().getPlayerLevel();
        // Each quest in the new round must fit the player's current level.
        Assert.All(round, q => Assert.InRange(level, q.MinPlayerLevel, q.MaxPlayerLevel));
        Assert.Equal(3, round.Select(q => q.RewardClass).Distinct().Count());
        // Three different reward classes, with quest classes in this order.
        Assert.Equal(new[] { "Destroy", "Deploy", "Destroy" }, round.Select(q => q.QuestClass));
    }

    // ---- caravans ----

    [Fact]
    public void theStatesLootCaravanDrivesInAndATapOnItsSignalCollectsItsGoldIntoTheStores()
    {
        boot();
        CaravanManager caravans = player().getCaravanM();
        // The default state holds exactly one caravan that is not a treasure caravan.
        Caravan cart = caravans.getCaravans().Single(c => !c.isTreasureCaravan());
        GameObject signal = cart.transform.Find("Signal").gameObject;
        Assert.True(cart.isMoving());
        Assert.False(signal.activeSelf);
        // Either text is accepted, because the countdown may cross a minute between load and
        // check.
        Assert.Matches("^Expires in\n(10h 0m|9h 59m)$", text(cart.transform, "TimePlanGUI/TimeText"));

        // The signal shows only after the caravan stops.
        Assert.True(frames(() => !cart.isMoving() && signal.activeSelf, 300));
        ResourceManager stores = player().getResourceM();
        int gold = stores.getCurrentValue(EResource.GOLD);
        tap(signal);

        // All 300 gold fit in the stores, so the caravan is removed and a floating "300" appears.
        Assert.Equal(gold + 300, stores.getCurrentValue(EResource.GOLD));
        Assert.DoesNotContain(cart, caravans.getCaravans());
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<FloatingElement>(), f => f.GetComponent<TextMeshPro>().text == "300");
        Assert.True(frames(() => serverGot(command(GarnoVik.Game.CMD.CollectCaravan, cart.getID().ToString())), 300));
        // The client's values must agree with the server's after the collection.
        Assert.Empty(mismatches());

        start();
        Assert.Equal(gold + 300, player().getResourceM().getCurrentValue(EResource.GOLD));
        Assert.DoesNotContain(player().getCaravanM().getCaravans(), c => !c.isTreasureCaravan());
    }

    [Fact]
    public void aCaravanWhoseTimeIsOverIsNotLoadedAndOneWhoseTimeEndsInTheVillageLeavesWithAMessage()
    {
        // Caravan 5's time ended a minute before the served time, so it is never loaded. Caravan 7
        // has two minutes left.
        boot(servedWith(state => state["c"] = new JsonArray(
            new JsonObject { ["i"] = "5", ["t"] = "100001", ["ct"] = servedSec(state, -60).ToString(), ["g"] = "100", ["f"] = "0", ["ge"] = "0" },
            new JsonObject { ["i"] = "7", ["t"] = "100001", ["ct"] = servedSec(state, 120).ToString(), ["g"] = "100", ["f"] = "0", ["ge"] = "0" })));
        CaravanManager caravans = player().getCaravanM();
        Assert.Equal(new[] { 7 }, caravans.getCaravans().Select(c => c.getID()));
        int gold = player().getResourceM().getCurrentValue(EResource.GOLD);

        UnityHost.frameStep = 0.5f;
        // 400 half-second frames cover 200 s, past caravan 7's 120 s.
        Assert.True(frames(() => caravans.getCaravans().Count == 0, 400));
        UnityHost.frameStep = 1f / 30f;
        Assert.Contains("The caravan has left.", messages());
        // A caravan that leaves on its own gives no gold.
        Assert.Equal(gold, player().getResourceM().getCurrentValue(EResource.GOLD));
    }

    [Fact]
    public void aCollectorAndACaravanGiveOnlyWhatTheStoresHoldAndTheNextStartShowsWhatIsLeft()
    {
        // One caravan with 500 gold and an hour left.
        boot(servedWith(state => state["c"] = new JsonArray(
            new JsonObject { ["i"] = "5", ["t"] = "100001", ["ct"] = servedSec(state, 3600).ToString(), ["g"] = "500", ["f"] = "0", ["ge"] = "0" })));
        // Taps the resource building with entity id 8 first, which leaves the stores with less
        // room than the caravan holds.
        tapWorld(((BuildingResource)Singleton<EntityManager>.Instance.getEntityFromID(8)).getCenter());
        Caravan cart = player().getCaravanM().getCaravans().Single();
        GameObject signal = cart.transform.Find("Signal").gameObject;
        Assert.True(frames(() => signal.activeSelf, 300));
        ResourceManager stores = player().getResourceM();
        int room = stores._maxVal[EResource.GOLD] - stores.getCurrentValue(EResource.GOLD);
        // Between 1 and 499 free, so part of the 500 fits and part stays behind.
        Assert.InRange(room, 1, 499);

        tap(signal);
        Assert.True(stores.isFull(EResource.GOLD));
        // The caravan keeps what did not fit: with 120 free, 380 remain in it.
        Assert.Equal(500 - room, cart.getResourceLoot(EResource.GOLD));
        Assert.Contains(cart, player().getCaravanM().getCaravans());
        Assert.Contains("Storage full!", messages());
        Assert.Equal(Color.red, signal.GetComponent<Image>().color);

        // A second tap on full stores changes nothing.
        tap(signal);
        Assert.Equal(500 - room, cart.getResourceLoot(EResource.GOLD));
        Assert.Empty(mismatches());

        start();
        Assert.True(player().getResourceM().isFull(EResource.GOLD));
        // After the restart the collector holds at most 1, and the caravan keeps its remainder.
        Assert.InRange(((BuildingResource)Singleton<EntityManager>.Instance.getEntityFromID(8)).getCollector().getAmount(), 0, 1);
        Assert.Equal(500 - room, player().getCaravanM().getCaravans().Single().getResourceLoot(EResource.GOLD));
    }

    // ---- chat ----

    static string[] chatLines()
    {
        Transform list = GameObject.Find("Chat").transform.Find("FullChat/ChatContent/List");
        // The true argument also reads texts on inactive children, so hidden lines are counted
        // too.
        return list.Cast<Transform>().Select(m => m.GetComponentInChildren<TextMeshProUGUI>(true).text).ToArray();
    }

    [Fact]
    public void aChatMessageSentComesBackFromTheServerFilteredAndIsInTheHistoryOfTheNextStart()
    {
        boot();
        Transform chat = GameObject.Find("Chat").transform;
        tap(chat, "FullChat/ChatBg/ReduceChat");
        tap(chat, "FullChat/EnableArea");
        // The text is set directly on the field; the send button picks it up.
        chat.Find("FullChat/InputField").GetComponent<InputField>().text = "hello crap village";
        tap(chat, "FullChat/SendButton");

        Assert.True(frames(() => chatLines().Length == 1, 500));
        Assert.Contains("[Aldric]:", chatLines()[0]);
        // The line comes back from the server with the word masked.
        Assert.EndsWith("hello **** village", chatLines()[0]);

        start();
        // After the restart the history has to load the message again.
        Assert.True(frames(() => chatLines().Length == 1, 600));
        Assert.EndsWith("hello **** village", chatLines()[0]);

        // the Return key opens the hidden chat, then its input
        Input.pressKey(KeyCode.Return);
        frames(2);
        Input.pressKey(KeyCode.Return);
        frames(2);
        // Two Return presses must end with the chat's background shown.
        Assert.True(GameObject.Find("Chat").transform.Find("BG").gameObject.activeSelf);
    }
}
