/*
 * Plays the game's tutorial from start to finish by tapping its real UI objects and then waiting a
 * bounded number of frames for the tutorial director, the saved step under "TUTURIAL_STEPS" and
 * the server commands to catch up. The small helpers look up objects under the "Tutorial" root,
 * read the old guy's text box and compare it with a tutorial event's text, and tap through his
 * dialogue. The scenario helpers are meant to run in order (startNewPlayer, playTheBattle,
 * waitForTheLootOnTheBigMap, goHomeAndCollectTheCaravan), because each one starts in the scene the
 * previous one left. The other tests cover a restart partway through, the experience icon flying
 * to the HUD, the debug menu buttons, and a reset that takes back the tutorial's loot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// The getter reads the singleton again on every access, so after a restart it refers to
    /// whatever instance is current at that point.
    /// </summary>
    static TutorialDirector director { get { return Singleton<TutorialDirector>.Instance; } }
    static Player player { get { return Singleton<DataPersistent>.Instance.getMainPlayer(); } }

    /// <summary>
    /// If the key is absent, the default "0" is used, so a new player reads as step 0; int.Parse
    /// throws on any value that is not numeric.
    /// </summary>
    static int savedStep() { return int.Parse(SaveSys.getString("TUTURIAL_STEPS", "0")); }

    static GameObject tutorialObject(string path)
    {
        GameObject tutorial = GameObject.Find("Tutorial");
        // Returns null instead of throwing when the "Tutorial" root is gone (as it is once the
        // tutorial ends) or when the path is missing, so shown can simply report false.
        Transform t = tutorial == null ? null : tutorial.transform.Find(path);
        return t == null ? null : t.gameObject;
    }

    static bool shown(string path)
    {
        GameObject go = tutorialObject(path);
        // activeInHierarchy is used so that an object whose own flag is active but whose parent is
        // hidden still counts as not shown.
        return go != null && go.activeInHierarchy;
    }

    /// <summary>
    /// box selects the text box to read; the big map uses "TextBoxRight". This throws if that text
    /// object does not exist.
    /// </summary>
    static string oldGuySays(string box = "TextBox") { return tutorialObject("GUI/Images/" + box + "/Text").GetComponent<TMPro.TextMeshProUGUI>().text; }

    static string eventText(string eventName, int line = 1)
    {
        // The event is looked up by name with 1 as the second argument, and line chooses
        // TutorialText1 or TutorialText2. The result goes through findByNameAndReplaceLbs so it
        // can be compared directly with the on-screen text.
        TutorialEventModel model = TutorialEventModel.FindByName(eventName, 1);
        return TextModel.findByNameAndReplaceLbs(line == 1 ? model.TutorialText1 : model.TutorialText2);
    }

    /// <summary>
    /// Passes only if advanced stays false for 60 frames, which shows the tutorial waits for the
    /// player instead of moving on by itself.
    /// </summary>
    static void waits(Func<bool> advanced) { Assert.False(frames(advanced, 60)); }

    // again while nothing happens: a UIButton ignores taps for a moment after the game clock is set back to the
    // server's, as it is when the village loads
    static void press(GameObject button, Func<bool> done)
    {
        // Taps at most 10 times and waits up to 30 frames after each tap. The loop stops as soon
        // as done is true, so a button that responds on the first tap is tapped only once.
        for (int i = 0; i < 10 && !done(); i++)
        {
            Assert.True(EventSystem.Tap(button), "no tap on " + button.name);
            frames(done, 30);
        }
        Assert.True(done(), button.name + " did nothing");
    }

    static void readTheOldGuy()
    {
        // Waits up to 300 frames for the dialogue to appear. Each tap on the background turns one
        // line, and the dialogue is over when the background hides; it is tapped at most 10 times.
        Assert.True(frames(() => shown("GUI/Background") && shown("GUI/Images/TextBox"), 300));
        for (int i = 0; i < 10 && shown("GUI/Background"); i++)
        {
            EventSystem.Tap(tutorialObject("GUI/Background"));
            frames(() => !shown("GUI/Background"), 30);
        }
        Assert.False(shown("GUI/Background"));
    }

    void startNewPlayer()
    {
        boot(tutorial: true);
        // A freshly booted tutorial player has step 0 saved.
        Assert.Equal(0, savedStep());
    }

    void playTheBattle()
    {
        TutorialBattle battle = director.getTutorialBattle();
        Assert.True(frames(() => shown("GUI/Images/oldGuyCaged") && oldGuySays() == eventText(TutorialEventModel.BATTLE_CAGED_OLD_GUY_1), 300));
        Assert.True(Singleton<SceneManager>.Instance.isAttack());
        Assert.Equal(TutorialBattle.tutorialPlayerID, Singleton<SceneManager>.Instance.getCurScenePlayerID());
        // Distinct keeps the order in which values first occur, so this also requires the mini
        // archer tower to come before any PVE defense army in the building list.
        Assert.Equal(new[] { TID.TID_BUILDING_MINI_ARCHER_TOWER, TID.TID_BUILDING_PVE_DEFENSE_ARMY },
            Singleton<BattleMap>.Instance.getAllBuidings().Select(b => b.buildingModel.TID).Where(t => t == TID.TID_BUILDING_MINI_ARCHER_TOWER || t == TID.TID_BUILDING_PVE_DEFENSE_ARMY).Distinct());
        // Before the first tap the battle must stay at EVENT1 for 60 frames.
        waits(() => battle.getCurrentEvent() != TutorialBattle.Events.EVENT1);
        AttackItems items = Singleton<BattleMap>.Instance.getAttackManager().getAttackItems();

        // This first tap only turns to the caged old guy's second line; readTheOldGuy then taps
        // the rest of the dialogue away.
        EventSystem.Tap(tutorialObject("GUI/Background"));
        Assert.True(frames(() => oldGuySays() == eventText(TutorialEventModel.BATTLE_CAGED_OLD_GUY_1, 2), 60));
        readTheOldGuy();
        Assert.True(frames(() => battle.getCurrentEvent() == TutorialBattle.Events.EVENT2, 60));
        Assert.True(shown("GUI/Images/arrow"));
        waits(() => battle.getCurrentEvent() != TutorialBattle.Events.EVENT2);

        // Picking the earthquake spell moves the battle to EVENT3 and shows the hand, but mana
        // must stay unspent until the hand is tapped.
        EventSystem.Tap(GameObject.Find("SpawnTID_SPELL_EARTH_QUAKE"));
        Assert.True(frames(() => battle.getCurrentEvent() == TutorialBattle.Events.EVENT3, 10));
        Assert.True(shown("WorldGUI/Hand"));
        waits(() => items.getCurrentMana() == 0);

        // Casting at the hand's position must use up all the mana right away, leaving exactly 0.
        tapWorld(tutorialObject("WorldGUI/Hand").transform.position);
        Assert.Equal(0, items.getCurrentMana());
        Assert.True(frames(() => battle.getCurrentEvent() == TutorialBattle.Events.EVENT4, 10));
        Assert.True(shown("GUI/Images/arrow"));
        waits(() => battle.getCurrentEvent() != TutorialBattle.Events.EVENT4);

        EventSystem.Tap(GameObject.Find("SpawnTID_FOOTMAN"));
        Assert.True(frames(() => battle.getCurrentEvent() == TutorialBattle.Events.EVENT5, 10));
        Assert.True(shown("WorldGUI/Hand"));
        // The footman is placed by tapping the hand's position 10 times. Afterwards the battle
        // must have no current event and the hand must be hidden.
        Vector2 hand = tutorialObject("WorldGUI/Hand").transform.position;
        for (int i = 0; i < 10; i++)
            tapWorld(hand);
        Assert.True(frames(() => battle.getCurrentEvent() == TutorialBattle.Events.NONE, 10));
        Assert.False(shown("WorldGUI/Hand"));

        BattleController controller = Singleton<BattleMap>.Instance.getAttackManager().getBattleController();
        // The battle plays itself out for up to 3000 frames and must end with 3 stars. The step is
        // still 0 on the end dialog, so it is saved only after Exit.
        Assert.True(frames(controller.isBattleEnded, 3000));
        Assert.Equal(3, controller.getBattleInfo().getCurStars());
        AttackGUIManager hud = Singleton<AttackGUIManager>.Instance;
        Assert.True(frames(() => hud.transform.Find("EndDialog").gameObject.activeSelf, 300));
        Assert.Equal(0, savedStep());
        EventSystem.Tap(hud.transform.Find("EndDialog/Dialog/Footer/Exit").gameObject);
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isBigMapScene() && Singleton<BigMap>.Instance.bigMapOpen, 600));
    }

    void waitForTheLootOnTheBigMap()
    {
        // Once the big map is open after the battle, the village step is already saved.
        Assert.Equal(TutorialDirector.TUTORIAL_STEP_VILLAGE, savedStep());
        Assert.True(frames(() => shown("GUI/Images/TextBoxRight") && oldGuySays("TextBoxRight") == eventText(TutorialEventModel.BIG_MAP_OLD_GUY_1_THANK_YOU), 300));
        // The loot appears on the big map as a movable resource item. The next line can take up to
        // 3000 frames to show.
        Assert.Contains(Singleton<BigMap>.Instance.getMovableItems(), item => item.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE);
        Assert.True(frames(() => oldGuySays("TextBoxRight") == eventText(TutorialEventModel.BIG_MAP_OLD_GUY_2_PREPARE_IN_VILLAGE), 3000));
        Assert.True(shown("GUI/Images/arrow"));
        Assert.True(Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject.activeInHierarchy);
    }

    Dictionary<EResource, int> goHomeAndCollectTheCaravan()
    {
        // The village must not load until the Home button is pressed.
        waits(() => Singleton<SceneManager>.Instance.isVillage());
        press(Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject, () => Singleton<SceneManager>.Instance.isVillage());
        Assert.True(frames(() => !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
        Assert.True(frames(() => shown("GUI/Images/TextBox") && oldGuySays() == eventText(TutorialEventModel.VILLAGE_OLD_GUY_1_COLLECT_CARAVAN), 300));
        readTheOldGuy();
        Assert.True(shown("WorldGUI/arrow"));
        CaravanManager caravans = player.getCaravanM();
        int caravanCount = caravans.getNumCaravans();
        Vector2 arrow = tutorialObject("WorldGUI/arrow").transform.position;
        // Takes the caravan nearest the arrow and requires it within 0.6 units, so the arrow
        // really points at a caravan.
        Caravan caravan = caravans.getCaravans().OrderBy(c => Vector2.Distance(c.transform.position, arrow)).First();
        Assert.InRange(Vector2.Distance(caravan.transform.position, arrow), 0f, 0.6f);
        // The loot is copied before collecting, because collecting lowers the caravan count and
        // the caller needs the amounts afterwards.
        Dictionary<EResource, int> loot = new Dictionary<EResource, int>(caravan.getLoots());
        // The collect line must stay on screen for 60 frames, so nothing moves on until the
        // caravan is tapped.
        waits(() => oldGuySays() != eventText(TutorialEventModel.VILLAGE_OLD_GUY_1_COLLECT_CARAVAN));
        press(caravan.transform.Find("Signal").gameObject, () => caravans.getNumCaravans() < caravanCount);
        // The server must receive CollectCaravan with the collected caravan's ID as its argument.
        Assert.True(serverGot(GarnoVik.Game.CMD.CollectCaravan, caravan.getID().ToString()));
        return loot;
    }

    [Fact]
    public void aNewPlayerIsLedThroughEveryStepOfTheTutorialToItsEnd()
    {
        startNewPlayer();
        Assert.NotNull(director);
        Assert.True(Singleton<GameInfo>.Instance.playingTutorial);
        playTheBattle();
        waitForTheLootOnTheBigMap();
        goHomeAndCollectTheCaravan();
        // The map button stays hidden throughout the tutorial and reappears only after it ends.
        Assert.False(Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/MapButton").gameObject.activeInHierarchy);

        // train army: the barrack, then its button that trains a footman
        Assert.True(frames(() => oldGuySays() == eventText(TutorialEventModel.VILLAGE_OLD_GUY_2_TRAIN_ARMY), 60));
        readTheOldGuy();
        Assert.True(shown("GUI/Images/Hand"));
        Building barrack = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0];
        // The hand must stay for 60 frames, until the barrack is tapped; the first barrack in the
        // list is the one used.
        waits(() => !shown("GUI/Images/Hand"));
        tapWorld(barrack.getCenter());
        Assert.True(frames(() => shown("GUI/Images/arrow") && shown("GUI/Images/FloatingText"), 10));
        GameObject trainButton = GameObject.Find("BuildingsButtons/TrainUnitButton");
        Assert.True(trainButton.activeInHierarchy);
        // The step stays at the village step until Train is pressed, and pressing it saves the
        // recharge-mana step. The server gets "barrackID,footmanTID".
        waits(() => savedStep() != TutorialDirector.TUTORIAL_STEP_VILLAGE);
        press(trainButton, () => savedStep() == TutorialDirector.TUTORIAL_STEP_VILLAGE_RECHARGE_MANA);
        Assert.True(serverGot(GarnoVik.Game.CMD.TrainUnit, barrack.getID() + "," + (int)TID.TID_FOOTMAN));

        // recharge mana: the spell house, then its button
        Assert.True(frames(() => shown("GUI/Images/TextBox") && oldGuySays() == eventText(TutorialEventModel.VILLAGE_OLD_GUY_3_RECHARGE_MANA), 300));
        Assert.True(shown("GUI/Images/arrow"));
        Building spellHouse = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        waits(() => savedStep() != TutorialDirector.TUTORIAL_STEP_VILLAGE_RECHARGE_MANA);
        tapWorld(spellHouse.getCenter());
        GameObject manaButton = GameObject.Find("BuildingsButtons/TrainManaButton");
        Assert.True(frames(() => manaButton.activeInHierarchy, 10));
        // missing is max mana minus current mana minus the units already brewing. For example,
        // with max 10, current 4 and 2 brewing, missing is 4: food then drops by 4 times
        // ManaTrainingCost, brewing rises to 6, and the server gets "spellHouseID,4".
        int food = player.getResourceM().getCurrentValue(EResource.FOOD);
        int brewing = ((Productions.ResourceProduction)Singleton<UnitProductionManager>.Instance.getProduction(spellHouse.getID())).nResourceUnits;
        int missing = player.getResourceM().getMaxValue(EResource.MANA) - player.getResourceM().getCurrentValue(EResource.MANA) - brewing;
        press(manaButton, () => savedStep() == TutorialDirector.TUTORIAL_STEP_VILLAGE_BUILD_TOWER);
        Assert.Equal(food - missing * spellHouse.buildingModel.ManaTrainingCost, player.getResourceM().getCurrentValue(EResource.FOOD));
        Assert.Equal(brewing + missing, ((Productions.ResourceProduction)Singleton<UnitProductionManager>.Instance.getProduction(spellHouse.getID())).nResourceUnits);
        Assert.True(serverGot(GarnoVik.Game.CMD.TrainMana, spellHouse.getID() + "," + missing));

        // build tower: the arrow goes from the shop button to the defense category, to the tower, and the tower is placed
        Assert.True(frames(() => shown("GUI/Images/TextBox") && oldGuySays() == eventText(TutorialEventModel.VILLAGE_OLD_GUY_4_BUILD_TOWER), 300));
        readTheOldGuy();
        int towers = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_ARCHER_TOWER).Count;
        GUIShop shop = Singleton<GUIManager>.Instance.getGUIShop();
        // targets and done are paired by index. Shop button opens the shop, defense category shows
        // the Archer Tower entry, picking the tower shows Accept, and Accept adds a tower.
        string[] targets = { "ShopButton", "GUIShop/Dialog/Categories/DefenseCategory", "GUIShopDialog/Dialog/Categories/List/Archer Tower", "SharedBuildingGUI/ConstructionButtons/AcceptButton" };
        Func<bool>[] done = { shop.isVisible, () => GameObject.Find(targets[2]) != null, () => GameObject.Find(targets[3]) != null,
            () => Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_ARCHER_TOWER).Count > towers };
        // For each of the four taps the arrow must be shown first, and the step must hold at the
        // build-tower step until the tap.
        for (int i = 0; i < targets.Length; i++)
        {
            Assert.True(frames(() => shown("GUI/Images/arrow"), 30));
            waits(() => savedStep() != TutorialDirector.TUTORIAL_STEP_VILLAGE_BUILD_TOWER);
            press(GameObject.Find(targets[i]), done[i]);
        }
        // The last archer tower in the list is taken to be the new one. The server gets its TID
        // and cell x and y, separated by commas.
        Building tower = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_ARCHER_TOWER).Last();
        Assert.True(serverGot(GarnoVik.Game.CMD.BuyBuilding, (int)TID.TID_BUILDING_ARCHER_TOWER + "," + tower.cell.x + "," + tower.cell.y));
        Assert.True(frames(() => savedStep() == TutorialDirector.TUTORIAL_STEP_VILLAGE_SET_NAME, 10));

        // set name: a name too short is refused with a message; a good one reaches the server and ends the tutorial
        Assert.True(frames(() => shown("GUI/Images/TextBox") && oldGuySays() == eventText(TutorialEventModel.VILLAGE_OLD_GUY_5_CHOSE_A_NAME), 300));
        readTheOldGuy();
        Assert.True(frames(() => shown("GUI/TutorialSetNameDialog"), 30));
        UnityEngine.UI.InputField field = tutorialObject("GUI/TutorialSetNameDialog/Dialog/Content/InputField").GetComponent<UnityEngine.UI.InputField>();
        GameObject accept = tutorialObject("GUI/TutorialSetNameDialog/Dialog/Content/AcceptButton");
        // "Bo" has only two characters, so it is refused with the less-than-three-characters
        // message and the dialog stays open.
        EventSystem.Tap(field.gameObject);
        field.text = "Bo";
        EventSystem.Tap(accept);
        Assert.True(shown("GUI/TutorialSetNameDialog"));
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_LESS_THAN_3_CHAR), messages());
        // An accepted name closes the dialog at once, is sent with ChangeName and is stored on the
        // player.
        field.text = "Brightwater";
        EventSystem.Tap(accept);
        Assert.False(shown("GUI/TutorialSetNameDialog"));
        Assert.True(serverGot(GarnoVik.Game.CMD.ChangeName, "Brightwater"));
        Assert.Equal("Brightwater", player.getPlayerInfo().getPlayerName());

        Assert.True(frames(() => shown("GUI/Images/TextBox") && oldGuySays() == eventText(TutorialEventModel.TID_ENDING_TUTORIAL_1), 300));
        // The finished step is not saved while the last line is showing; it is saved only once
        // that line has been read.
        waits(() => savedStep() == TutorialDirector.TUTORIAL_FINISHED);
        readTheOldGuy();
        Assert.True(frames(() => savedStep() == TutorialDirector.TUTORIAL_FINISHED, 300));
        Assert.False(Singleton<GameInfo>.Instance.playingTutorial);
        // When the tutorial ends, the "Tutorial" root is removed and the map button comes back.
        Assert.True(frames(() => GameObject.Find("Tutorial") == null, 300));
        Assert.True(Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/MapButton").gameObject.activeInHierarchy);

        // A restart with the tutorial flag set must not bring the tutorial back once it has
        // finished. The unconditional 30-frame wait gives it time to appear if it were going to,
        // and the chosen name must still be there.
        start(tutorial: true);
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isVillage() && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
        frames(() => false, 30);
        Assert.Null(GameObject.Find("Tutorial"));
        Assert.Equal("Brightwater", player.getPlayerInfo().getPlayerName());
    }

    [Fact]
    public void aRestartResumesTheTutorialAtItsSavedStep()
    {
        startNewPlayer();
        playTheBattle();
        waitForTheLootOnTheBigMap();

        // Restarting right after the battle resumes in the village at the saved village step. The
        // battle is disabled, the caged old guy is gone and the shield counter stays hidden.
        start(tutorial: true);
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isVillage() && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
        Assert.Equal(TutorialDirector.TUTORIAL_STEP_VILLAGE, savedStep());
        Assert.True(Singleton<GameInfo>.Instance.playingTutorial);
        Assert.True(frames(() => shown("GUI/Images/TextBox") && oldGuySays() == eventText(TutorialEventModel.VILLAGE_OLD_GUY_1_COLLECT_CARAVAN), 300));
        Assert.False(director.getTutorialBattle().enabled);
        Assert.False(shown("GUI/Images/oldGuyCaged"));
        Assert.False(Singleton<GUIManager>.Instance.transform.Find("HUD/Counters/ShieldCounter").gameObject.activeInHierarchy);
        readTheOldGuy();
        Assert.True(shown("WorldGUI/arrow"));
    }

    [Fact]
    public void experienceGainedInTheVillageFliesItsIconToTheHUD()
    {
        boot();
        // The booted state must contain an entity with ID 15 that is a building in the middle of
        // an upgrade; its completion is what grants the experience.
        Building storage = (Building)Singleton<EntityManager>.Instance.getEntityFromID(15);
        Assert.True(storage.getController().isUpgrading());
        int xp = player.getResourceM().getCurrentValue(EResource.EXPERIENCE);

        GameObject effect = null;
        // Waits up to 6000 frames for the upgrade to finish and the effect to appear; by then
        // experience has risen by exactly ConstructionXP.
        Assert.True(frames(() => (effect = GameObject.Find(EffectModel.EXPGain)) != null, 6000));
        Assert.Equal(xp + storage.buildingModel.ConstructionXP, player.getResourceM().getCurrentValue(EResource.EXPERIENCE));
        Transform icon = effect.transform.Find("Graphic");
        Assert.Equal(storage.getCenter(), (Vector2)icon.position);
        // The icon starts at the building's center and heads for this viewport point near the
        // top-left corner, where (0,0) is bottom-left.
        Vector3 hud = Camera.main.ViewportToWorldPoint(new Vector3(.05f, .93f));
        Assert.True(icon.gameObject.activeInHierarchy);
        SpriteRenderer sprite = icon.GetComponent<SpriteRenderer>();
        float alpha = 1f;
        // On every frame the icon's alpha must be no higher than on the frame before, so it only
        // fades while it travels to within 0.5 units of the target.
        Assert.True(frames(() =>
        {
            Assert.True(sprite.color.a <= alpha);
            alpha = sprite.color.a;
            return Vector2.Distance(icon.position, hud) < 0.5f;
        }, 120));
        Assert.True(sprite.color.a < 1f);
        // After the flight, the effect object is removed within 120 frames.
        Assert.True(frames(() => GameObject.Find(EffectModel.EXPGain) == null, 120));
    }

    [Fact]
    public void theDebugMenuButtonsDoWhatTheirCodeSays()
    {
        boot();
        GameHost.loadDebugScene();
        GUIDebugMenu debugMenu = Singleton<GUIDebugMenu>.Instance;
        TouchController touch = Singleton<TouchController>.Instance;
        // These two frames let the debug scene settle before touch is checked.
        frames(() => false, 2);
        Assert.True(touch.enabled);

        // Opening the menu turns off world touch so taps do not reach the map; Enable Editing
        // turns it back on.
        menu("MENU");
        Assert.False(touch.enabled);
        menu("Enable Editing");
        Assert.True(debugMenu.isEditing());
        Assert.True(touch.enabled);
        menu("MENU");
        menu("Disable Editing");
        Assert.False(debugMenu.isEditing());

        string mapName = Singleton<SceneManager>.Instance.getCurSceneBattleMapName();
        // Save writes the map as JSON under the recent-level folder. Its count under "bm"/"b"
        // equals the number of buildings, and the NPC model's LevelFile points to this file.
        string mapFile = OthersPaths.RecentLevelFolderPathWithAssets + mapName + ".json";
        menu("MENU");
        menu("Save (Ctrl+S)");
        Assert.True(File.Exists(mapFile));
        SimpleJSON.JSONNode saved = SimpleJSON.JSONNode.Parse(File.ReadAllText(mapFile));
        Assert.Equal(Singleton<BattleMap>.Instance.getAllBuidings().Count, saved["bm"]["b"].Count);
        Assert.Equal(mapFile, NPCModel.FindByName(mapName).LevelFile);

        menu("MENU");
        // The first Delete Map press is followed by selecting the map's row by its index among the
        // NPC rows, and the second press deletes the file.
        menu("Delete Map");
        GUI.select(NPCModel.getAllExcelRows().FindIndex(m => m.Name == mapName));
        menu("Delete Map");
        Assert.False(File.Exists(mapFile));
        // After deleting, two Closes are needed; touch comes back only on the second.
        menu("Close");
        Assert.False(touch.enabled);
        menu("Close");
        Assert.True(touch.enabled);

        menu("MENU");
        menu("Go To Big map");
        Assert.True(touch.enabled);
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isBigMapScene() && Singleton<BigMap>.Instance.bigMapOpen, 600));

        menu("MENU");
        menu("HIDE GUI");
        Assert.False(Singleton<DebugConstants>.Instance.drawGUI);
        Assert.True(touch.enabled);
    }

    [Fact]
    public void resettingTheGameFromTheDebugMenuCutsTheTutorialShortAndTakesBackItsLootAndPlayTutorialStartsItAgain()
    {
        startNewPlayer();
        playTheBattle();
        waitForTheLootOnTheBigMap();
        Dictionary<EResource, int> loot = goHomeAndCollectTheCaravan();

        GameHost.loadDebugScene();
        menu("MENU");
        // The reset removes the tutorial root, clears the playing flag and deletes the step key,
        // which is why the "none" default is returned.
        menu("Reset Game State");
        Assert.Null(GameObject.Find("Tutorial"));
        Assert.False(Singleton<GameInfo>.Instance.playingTutorial);
        Assert.Equal("none", SaveSys.getString("TUTURIAL_STEPS", "none"));
        // TryGetValue leaves a resource the caravan lacked at 0. So a loot of 100 gold and 50 food
        // with no gems must be sent as "-100,-50,0".
        int gold, food, gems;
        loot.TryGetValue(EResource.GOLD, out gold);
        loot.TryGetValue(EResource.FOOD, out food);
        loot.TryGetValue(EResource.GEMS, out gems);
        Assert.True(serverGot(GarnoVik.Game.CMD.AddResource, -gold + "," + -food + "," + -gems));
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isVillage() && !Singleton<SceneManager>.Instance.isLoadingScene(), 600));
        // After the reset the village loads the empty base map.
        Assert.Equal(NPCModel.getEmptyBase().Name, Singleton<SceneManager>.Instance.getCurSceneBattleMapName());

        menu("MENU");
        menu("Play Tutorial");
        // Play Tutorial starts the caged-old-guy battle again, with 5 buildings on the map.
        Assert.True(frames(() => shown("GUI/Images/oldGuyCaged") && oldGuySays() == eventText(TutorialEventModel.BATTLE_CAGED_OLD_GUY_1), 600));
        Assert.True(Singleton<SceneManager>.Instance.isAttack());
        Assert.Equal(5, Singleton<BattleMap>.Instance.getAllBuidings().Count);
        // The lock guards _serverLines while it is read. Exactly two GetTutorialGameState commands
        // must have been logged over the whole test.
        lock (_serverLines) Assert.Equal(2, _serverLines.Count(l => l.Contains("{\"c\":\"" + (int)GarnoVik.Game.CMD.GetTutorialGameState + "\"")));
    }
}
