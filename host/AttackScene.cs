// The host's builders of AttackScene (the HUD of an attack or a scout) and ReplayScene (the HUD of a replay): their
// objects, with only the fields the code reads wired. The scene's GUI manager is added last, as its Awake reads the
// parts below it; the texts' own Awake has run by then. The end dialog starts active, so that its Awake registers it.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public static partial class GameHost
{
    static void buildAttackScene()
    {
        GameObject root = attackObject(null, "AttackGUIManager");
        attackObject(root.transform, "AttackingHUD/TimeCounter").AddComponent<TimeCounter>();
        attackText(root.transform, "AttackingHUD/TimeCounter/Text");

        Transform hud = attackObject(root.transform, "HUD").transform;
        standardText(hud, "Texts/Defender/NamePlayerText");
        standardText(hud, "Texts/Defender/LevelPlayerText");
        battleCounters(hud, false);
        for (int i = 1; i <= 3; i++)
        {
            GameObject treasure = attackObject(hud, "Counters/TreasureCounter0" + i);
            BattleTreasureCounter counter = treasure.AddComponent<BattleTreasureCounter>();
            counter._image = attackImage(treasure.transform, "Image");
            counter._amount = attackText(treasure.transform, "Text");
            counter._levelAmount = attackText(treasure.transform, "Level");
        }
        starsCounter(hud, "StarCounter");
        attackObject(hud, "ManaCounter").AddComponent<BattleManaCounter>();
        attackText(hud, "ManaCounter/Text");
        attackImage(hud, "ManaCounter/Bar");
        EndBattleButton endBattle = attackObject(hud, "EndBattleButton").AddComponent<EndBattleButton>();
        attackButton(hud, "EndBattleButton", endBattle.click);
        attackText(hud, "EndBattleButton/Text").text = "End battle";
        attackImage(hud, "SendArmyButton");

        Transform preBattle = attackObject(root.transform, "PreBattle").transform;
        attackObject(preBattle, "PreBattleTime").AddComponent<PreBattleTime>();
        attackText(preBattle, "PreBattleTime/Text");
        attackObject(preBattle, "ResourcePerStar").AddComponent<ResourcePerStar>()._text = attackText(preBattle, "ResourcePerStar/Text");

        unitsButtonsManager(root.transform);
        EndDialog endDialog = endDialog<EndDialog>(root.transform, true);

        AttackGUIManager manager = root.AddComponent<AttackGUIManager>();
        attackButton(hud, "MapButton", manager.clickMapButtonHUD);
        attackButton(endDialog.transform, "Dialog/Footer/Exit", endDialog.clickInButton);

        new GameObject("TouchOnBattleMapToDeploy").AddComponent<TouchOnBattleMapToDeploy>();
    }

    static void buildReplayScene()
    {
        GameObject root = attackObject(null, "AttackGUIManager");
        attackObject(root.transform, "AttackingHUD/TimeCounter").AddComponent<TimeCounter>();
        attackText(root.transform, "AttackingHUD/TimeCounter/Text");

        Transform hud = attackObject(root.transform, "HUD").transform;
        foreach (string side in new[] { "Attacker", "Defender" })
        {
            attackText(hud, "Texts/" + side + "/NamePlayerText/Text");
            attackText(hud, "Texts/" + side + "/LevelPlayerText/Text");
        }
        battleCounters(hud, true);
        starsCounter(hud, "StarCounter");
        attackText(hud, "Buttons/SpeedButton/Text").text = "X1";
        attackObject(root.transform, "PreBattle");

        unitsButtonsManager(root.transform);
        EndDialogReplay endDialog = endDialog<EndDialogReplay>(root.transform, false);

        ReplayGUIManager manager = root.AddComponent<ReplayGUIManager>();
        attackButton(hud, "Buttons/SpeedButton", manager.clickInSpeed);
        attackButton(hud, "Buttons/ReplayAgainButton", manager.clickInReplayAgain);
        attackButton(endDialog.transform, "Dialog/Footer/Exit", endDialog.clickInButton);
    }

    /// <summary>The loot counters: the attacker's (what was stolen) and the defender's (what is left).</summary>
    static void battleCounters(Transform hud, bool replay)
    {
        foreach (EResource resource in new[] { EResource.GOLD, EResource.FOOD })
        {
            string name = resource == EResource.GOLD ? "GoldCounter" : "FoodCounter";
            attackText(hud, "Counters/" + name + "/Text");
            attackObject(hud, "Counters/" + name).AddComponent<BattleReplayResourceCounter>()._resource = resource;
            attackText(hud, "Counters/" + name + "Enemy/Text");
            BattleResourceCounter enemy = replay ? attackObject(hud, "Counters/" + name + "Enemy").AddComponent<BattleReplayResourceCounter>()
                : attackObject(hud, "Counters/" + name + "Enemy").AddComponent<BattleResourceCounter>();
            enemy._resource = resource;
        }
    }

    static StarsCounter starsCounter(Transform parent, string path)
    {
        GameObject counter = attackObject(parent, path);
        attackText(counter.transform, "Text/Text");
        for (int i = 1; i <= 3; i++)
            attackImage(counter.transform, "Stars/Star0" + i);
        attackImage(counter.transform, "Bar");
        return counter.AddComponent<StarsCounter>();
    }

    static void standardText(Transform parent, string path)
    {
        attackText(parent, path + "/Text");
        attackObject(parent, path).AddComponent<GUIStandardText>();
    }

    /// <summary>The deploy bar: one list for squads and spells together, and the separate lists UnitsButtonsManager can use.</summary>
    static void unitsButtonsManager(Transform parent)
    {
        GameObject bar = attackObject(parent, "UnitsButtonsManager");
        attackObject(bar.transform, "List").AddComponent<UIList>();
        GameObject squadsScroll = attackObject(bar.transform, "SquadsScroll");
        squadsScroll.AddComponent<ScrollRect>();
        squadsScroll.AddComponent<CanvasGroup>();
        attackObject(squadsScroll.transform, "Squads").AddComponent<UIList>();
        attackObject(bar.transform, "Spells").AddComponent<UIList>();
        bar.AddComponent<UnitsButtonsManager>()._spawnButtonPrefab = Resources.Load<GameObject>("gui/attack/SpawnButton");
    }

    /// <summary>The end dialog: the result header, and for an attack the stars, the loot and the troops used.</summary>
    static T endDialog<T>(Transform parent, bool withContent) where T : EndDialog
    {
        GameObject dialog = attackObject(parent, "EndDialog");
        attackText(dialog.transform, "Dialog/Header/Text");
        attackText(dialog.transform, "Dialog/Footer/Exit/Text");
        if (withContent)
        {
            Transform content = attackObject(dialog.transform, "Dialog/Content").transform;
            starsCounter(content, "StarCounter");
            GameObject loot = attackObject(content, "Loot");
            attackObject(loot.transform, "List").AddComponent<UIList>();
            foreach (string counter in new[] { "GoldCounter", "FoodCounter" })
            {
                attackText(loot.transform, counter + "/Text");
                attackText(loot.transform, counter + "/BonusText");
            }
            for (int i = 1; i <= 3; i++)
            {
                attackImage(loot.transform, "TreasureCounter0" + i + "/Symbol");
                attackText(loot.transform, "TreasureCounter0" + i + "/Text");
                attackText(loot.transform, "TreasureCounter0" + i + "/Level");
            }
            loot.AddComponent<EndDialogLoot>();
            GameObject troops = attackObject(content, "TroopLost");
            attackObject(troops.transform, "List").AddComponent<UIList>();
            troops.AddComponent<EndDialogTroopLost>()._unitButtopPrefab = Resources.Load<EndDialogTroopLostElement>("gui/attack/EndDialogTroopLostElement");
        }
        return dialog.AddComponent<T>();
    }

    // ---- attack HUD building blocks ----
    /// <summary>The UI object at a path under parent (a new root when parent is null), made on the way where missing.</summary>
    static GameObject attackObject(Transform parent, string path)
    {
        Transform t = parent;
        foreach (string name in path.Split('/'))
        {
            Transform next = t == null ? null : t.Find(name);
            if (next == null)
            {
                next = new GameObject(name, typeof(RectTransform)).transform;
                if (t != null) next.SetParent(t, false);
            }
            t = next;
        }
        return t.gameObject;
    }

    static TextMeshProUGUI attackText(Transform parent, string path) { return attackObject(parent, path).AddComponent<TextMeshProUGUI>(); }
    static Image attackImage(Transform parent, string path) { return attackObject(parent, path).AddComponent<Image>(); }

    static Button attackButton(Transform parent, string path, UnityAction onClick)
    {
        GameObject go = attackObject(parent, path);
        if (go.GetComponent<Image>() == null) go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }
}
