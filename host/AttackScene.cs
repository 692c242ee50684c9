// The host's builders of AttackScene (the HUD of an attack or a scout) and ReplayScene (the HUD of a replay): their
// objects, with only the fields the code reads wired. The scene's GUI manager is added last, as its Awake reads the
// parts below it; the texts' own Awake has run by then. The end dialog starts active, so that its Awake registers it.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameHost
{
    /// <summary>
    /// The HUD is built under one root, and every path is resolved by child, so a later path that
    /// names an existing segment reuses it. For example, the time counter's Text is put under the
    /// same TimeCounter object that was made a line before.
    /// </summary>
    static void buildAttackScene()
    {
        // A null parent makes child start a new scene root, so this object is made anew each time
        // the builder runs and is never a reused one.
        GameObject root = child(null, "AttackGUIManager");
        child(root.transform, "AttackingHUD/TimeCounter").AddComponent<TimeCounter>();
        childText(root.transform, "AttackingHUD/TimeCounter/Text");

        Transform hud = child(root.transform, "HUD").transform;
        standardText(hud, "Texts/Defender/NamePlayerText");
        standardText(hud, "Texts/Defender/LevelPlayerText");
        // With replay false, the enemy's gold and food counters get BattleResourceCounter, while
        // the player's own counters get BattleReplayResourceCounter.
        battleCounters(hud, false);
        // Makes TreasureCounter01 to TreasureCounter03. The "0" prefix gives two digits only while
        // i stays below 10.
        for (int i = 1; i <= 3; i++)
        {
            GameObject treasure = child(hud, "Counters/TreasureCounter0" + i);
            // The counter's three fields are filled here, directly from the child image and texts
            // that the next lines create under the same treasure object.
            BattleTreasureCounter counter = treasure.AddComponent<BattleTreasureCounter>();
            counter._image = childImage(treasure.transform, "Image");
            counter._amount = childText(treasure.transform, "Text");
            counter._levelAmount = childText(treasure.transform, "Level");
        }
        starsCounter(hud, "StarCounter");
        child(hud, "ManaCounter").AddComponent<BattleManaCounter>();
        childText(hud, "ManaCounter/Text");
        childImage(hud, "ManaCounter/Bar");
        // The EndBattleButton component is added first, because its click method is bound on the
        // next line. childButton finds the same object, adds an Image only if none is there, then
        // adds a Button.
        EndBattleButton endBattle = child(hud, "EndBattleButton").AddComponent<EndBattleButton>();
        childButton<Button>(hud, "EndBattleButton", endBattle.click);
        childText(hud, "EndBattleButton/Text").text = "End battle";
        childImage(hud, "SendArmyButton");

        Transform preBattle = child(root.transform, "PreBattle").transform;
        child(preBattle, "PreBattleTime").AddComponent<PreBattleTime>();
        childText(preBattle, "PreBattleTime/Text");
        // The ResourcePerStar component is added before its Text child exists, since the target of
        // the assignment is evaluated first. The Text's TextMeshProUGUI is then stored in _text.
        child(preBattle, "ResourcePerStar").AddComponent<ResourcePerStar>()._text = childText(preBattle, "ResourcePerStar/Text");

        unitsButtonsManager(root.transform);
        // withContent true gives the dialog a stars counter, a loot list and a troops-lost list
        // under Dialog/Content.
        EndDialog endDialog = endDialog<EndDialog>(root.transform, true);

        // The manager's click method can be bound only once the manager exists, so the MapButton
        // is wired after this line.
        AttackGUIManager manager = root.AddComponent<AttackGUIManager>();
        childButton<Button>(hud, "MapButton", manager.clickMapButtonHUD);
        // The Exit object already exists, made when its Text child was added inside endDialog.
        // Here it gets an Image and a Button that call the dialog's clickInButton.
        childButton<Button>(endDialog.transform, "Dialog/Footer/Exit", endDialog.clickInButton);

        // This is a separate scene root, not a child of AttackGUIManager.
        new GameObject("TouchOnBattleMapToDeploy").AddComponent<TouchOnBattleMapToDeploy>();
    }

    /// <summary>
    /// The replay HUD has no treasure, mana, end-battle or army buttons. Both sides' name and level
    /// texts are made as plain texts without GUIStandardText, and PreBattle is made empty so that
    /// the path exists.
    /// </summary>
    static void buildReplayScene()
    {
        GameObject root = child(null, "AttackGUIManager");
        child(root.transform, "AttackingHUD/TimeCounter").AddComponent<TimeCounter>();
        childText(root.transform, "AttackingHUD/TimeCounter/Text");

        Transform hud = child(root.transform, "HUD").transform;
        foreach (string side in new[] { "Attacker", "Defender" })
        {
            childText(hud, "Texts/" + side + "/NamePlayerText/Text");
            childText(hud, "Texts/" + side + "/LevelPlayerText/Text");
        }
        // With replay true, both the player's and the enemy's counters use
        // BattleReplayResourceCounter.
        battleCounters(hud, true);
        starsCounter(hud, "StarCounter");
        // The speed button's label starts at "X1". The button itself is wired at the end, once
        // ReplayGUIManager exists.
        childText(hud, "Buttons/SpeedButton/Text").text = "X1";
        child(root.transform, "PreBattle");

        unitsButtonsManager(root.transform);
        // withContent false leaves only the header text and the Exit button's text.
        EndDialogReplay endDialog = endDialog<EndDialogReplay>(root.transform, false);

        ReplayGUIManager manager = root.AddComponent<ReplayGUIManager>();
        childButton<Button>(hud, "Buttons/SpeedButton", manager.clickInSpeed);
        childButton<Button>(hud, "Buttons/ReplayAgainButton", manager.clickInReplayAgain);
        childButton<Button>(endDialog.transform, "Dialog/Footer/Exit", endDialog.clickInButton);
    }

    /// <summary>
    /// For each of GOLD and FOOD, two counters are made. Counters/GoldCounter always gets
    /// BattleReplayResourceCounter. Counters/GoldCounterEnemy gets BattleReplayResourceCounter when
    /// replay is true and BattleResourceCounter otherwise. Both branches are stored as
    /// BattleResourceCounter, so the replay type derives from it. Each Text child is made before
    /// its counter component.
    /// </summary>
    static void battleCounters(Transform hud, bool replay)
    {
        foreach (EResource resource in new[] { EResource.GOLD, EResource.FOOD })
        {
            string name = resource == EResource.GOLD ? "GoldCounter" : "FoodCounter";
            childText(hud, "Counters/" + name + "/Text");
            child(hud, "Counters/" + name).AddComponent<BattleReplayResourceCounter>()._resource = resource;
            childText(hud, "Counters/" + name + "Enemy/Text");
            BattleResourceCounter enemy = replay ? child(hud, "Counters/" + name + "Enemy").AddComponent<BattleReplayResourceCounter>()
                : child(hud, "Counters/" + name + "Enemy").AddComponent<BattleResourceCounter>();
            enemy._resource = resource;
        }
    }

    /// <summary>
    /// Lays out a text at Text/Text, three images Star01 to Star03 and a Bar under the counter,
    /// then adds StarsCounter last and returns it.
    /// </summary>
    static StarsCounter starsCounter(Transform parent, string path)
    {
        GameObject counter = child(parent, path);
        childText(counter.transform, "Text/Text");
        for (int i = 1; i <= 3; i++)
            childImage(counter.transform, "Stars/Star0" + i);
        childImage(counter.transform, "Bar");
        return counter.AddComponent<StarsCounter>();
    }

    /// <summary>
    /// The text child is made first, then GUIStandardText is added on its parent object at path.
    /// </summary>
    static void standardText(Transform parent, string path)
    {
        childText(parent, path + "/Text");
        child(parent, path).AddComponent<GUIStandardText>();
    }

    // one list for squads and spells together, and the separate lists UnitsButtonsManager can use
    static void unitsButtonsManager(Transform parent)
    {
        // The combined List and the separate Squads and Spells lists each get a UIList. Squads
        // sits inside a SquadsScroll, which has a ScrollRect and a CanvasGroup.
        GameObject bar = child(parent, "UnitsButtonsManager");
        child(bar.transform, "List").AddComponent<UIList>();
        GameObject squadsScroll = child(bar.transform, "SquadsScroll");
        squadsScroll.AddComponent<ScrollRect>();
        squadsScroll.AddComponent<CanvasGroup>();
        child(squadsScroll.transform, "Squads").AddComponent<UIList>();
        child(bar.transform, "Spells").AddComponent<UIList>();
        // The spawn button prefab is read through Resources. Resources.Load yields null when
        // nothing is at that path.
        bar.AddComponent<UnitsButtonsManager>()._spawnButtonPrefab = Resources.Load<GameObject>("gui/attack/SpawnButton");
    }

    /// <summary>
    /// T must derive from EndDialog, which lets both EndDialog and EndDialogReplay be built here.
    /// The header and Exit texts are always made, the content only when withContent is set, and the
    /// T component is added last on the EndDialog object.
    /// </summary>
    static T endDialog<T>(Transform parent, bool withContent) where T : EndDialog
    {
        GameObject dialog = child(parent, "EndDialog");
        childText(dialog.transform, "Dialog/Header/Text");
        childText(dialog.transform, "Dialog/Footer/Exit/Text");
        if (withContent)
        {
            Transform content = child(dialog.transform, "Dialog/Content").transform;
            starsCounter(content, "StarCounter");
            GameObject loot = child(content, "Loot");
            child(loot.transform, "List").AddComponent<UIList>();
            foreach (string counter in new[] { "GoldCounter", "FoodCounter" })
            {
                childText(loot.transform, counter + "/Text");
                childText(loot.transform, counter + "/BonusText");
            }
            // Each treasure entry, TreasureCounter01 to 03, gets a Symbol image and Text and Level
            // texts.
            for (int i = 1; i <= 3; i++)
            {
                childImage(loot.transform, "TreasureCounter0" + i + "/Symbol");
                childText(loot.transform, "TreasureCounter0" + i + "/Text");
                childText(loot.transform, "TreasureCounter0" + i + "/Level");
            }
            loot.AddComponent<EndDialogLoot>();
            GameObject troops = child(content, "TroopLost");
            child(troops.transform, "List").AddComponent<UIList>();
            // The prefab is loaded as its EndDialogTroopLostElement component rather than as a
            // GameObject.
            troops.AddComponent<EndDialogTroopLost>()._unitButtopPrefab = Resources.Load<EndDialogTroopLostElement>("gui/attack/EndDialogTroopLostElement");
        }
        return dialog.AddComponent<T>();
    }
}
