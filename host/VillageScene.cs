// The host's builder of VillageScene: its objects, with only the fields the code reads wired. The scene holds the HUD of
// the village and the big map (GUIManager with its counters, buttons, chat and popups), the GUI shared by both
// (BothGUIManager: messages and the confirmation dialog) and the building HUD that GUIManager lends to the selected
// building. GUIManager is added before the popups, whose Awake registers them with it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using PelriTor.IAP;

public static partial class GameHost
{
    static readonly string[] ShopBuildingCategories = { "Army", "Defense", "Resource" };
    static readonly string[] ShopOtherCategories = { "Treasure", "Shield" };

    static void buildVillageScene()
    {
        new GameObject("VillageObjects");
        buildBothGUIManager();

        GameObject sharedBuildingGUI = (GameObject)Object.Instantiate(Resources.Load<GameObject>("gui/BuildingHUD/SharedBuildingGUI"));
        sharedBuildingGUI.name = "SharedBuildingGUI";
        GameObject iapHandler = new GameObject("IAPHandler", typeof(IAPHandler));

        GUIManager guiManager = new GameObject("GUIManager", typeof(RectTransform)).AddComponent<GUIManager>();
        guiManager._prefabInventoryItem = Resources.Load<GameObject>("gui/inventory/InventoryItem");
        guiManager._prefabInventoryItemActive = Resources.Load<GameObject>("gui/inventory/ActiveItemElement");
        guiManager._prefabRouletteInventoryItem = Resources.Load<GameObject>("gui/inventory/RouletteInventoryItem");
        guiManager._prefabShopBuildingElemnt = Resources.Load<GUIShopBuildingElement>("gui/shop/ShopBuildingElement");
        guiManager._prefabShopResourceElemnt = Resources.Load<GUIShopResourceElement>("gui/shop/ShopResourceElement");
        guiManager._prefabShopBillingElemnt = Resources.Load<GUIShopBillingElement>("gui/shop/ShopBillingElement");
        guiManager._prefabShopShieldElemnt = Resources.Load<GUIShopShieldElement>("gui/shop/ShopShieldElement");
        guiManager._sharedBuildingArrow = sharedBuildingGUI.GetComponentInChildren<MoveArrowParent>(true);
        guiManager._sharedConstructionButtons = sharedBuildingGUI.GetComponentInChildren<BHUDConstruction>(true);
        guiManager._sharedUpgradeBar = sharedBuildingGUI.GetComponentsInChildren<BHUDUpgradeBarParent>(true);
        guiManager._sharedRemoveBar = System.Array.FindAll(sharedBuildingGUI.GetComponentsInChildren<BHUDRemoveBarParent>(true), bar => !(bar is BHUDUpgradeBarParent));
        guiManager._sharedBHUDNameText = sharedBuildingGUI.GetComponentsInChildren<BHUDNameParent>(true);
        guiManager._sharedBHUDLevelText = sharedBuildingGUI.GetComponentsInChildren<BHUDLevelParent>(true);

        TMP_FontAsset chatFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
        GameObject chatMessage = Resources.Load<GameObject>("gui/chat/ChatMessage");
        chatMessage.GetComponentInChildren<TextMeshProUGUI>(true).font = chatFont;
        guiManager._prefabChatMessage = chatMessage;

        buildHUD(guiManager, chatFont);
        buildShop(guiManager, iapHandler.GetComponent<IAPHandler>());
        buildBuildingDialogs(guiManager.transform);
        buildBattleLogDialogs(guiManager.transform);
        buildItemDialogs(guiManager.transform);
        buildGemsDialog(guiManager);
        buildQuestInfoDialog(guiManager.transform);

    }

    static void buildBothGUIManager()
    {
        GameObject both = new GameObject("BothGUIManager", typeof(RectTransform));
        hudObject(both.transform, "PoolsContainer");
        GameObject messages = hudObject(both.transform, "Messages");

        GUIConfirmationDialog confirmation = hudObject(both.transform, "ConfirmationDialog").AddComponent<GUIConfirmationDialog>();
        Transform dialog = confirmation.transform;
        hudText(dialog, "Dialog/Header/Text");
        hudText(dialog, "Dialog/Content/Text");
        UIButton accept = hudButton(dialog, "Dialog/Footer/AcceptButton", null);
        hudText(accept.transform, "Amount/Text");
        hudButton(dialog, "Dialog/Footer/CancelButton", null);

        BothGUIManager bothGUIManager = both.AddComponent<BothGUIManager>();
        bothGUIManager._prefabMessage = Resources.Load<GameObject>("gui/messages/Message");
        bothGUIManager._messagesContainer = messages.transform;
        bothGUIManager._confirmationDialog = confirmation;
    }

    /// <summary>The counters, texts, buttons and chat of the HUD, at the paths the tutorial and the popups look for.</summary>
    static void buildHUD(GUIManager guiManager, TMP_FontAsset chatFont)
    {
        Transform hud = hudObject(guiManager.transform, "HUD").transform;

        foreach (KeyValuePair<string, EResource> counter in new Dictionary<string, EResource> {
            { "GoldCounter", EResource.GOLD }, { "GemsCounter", EResource.GEMS }, { "FoodCounter", EResource.FOOD },
            { "PoblationCounter", EResource.POBLATION }, { "ManaCounter", EResource.MANA },
            { "BuilderCounter", EResource.BUILDER }, { "ExpCounter", EResource.EXPERIENCE } })
        {
            GameObject counterObject = hudObject(hud, "Counters/" + counter.Key);
            hudText(counterObject.transform, "Text/Text");
            counterObject.AddComponent<GUIShopResourceCounter>()._resource = counter.Value;
        }
        hudObject(hud, "Counters/ShieldCounter");
        hudText(hud, "Texts/PlayerName");

        GUICaptureCounter captureCounter = hudObject(hud, "CaptureCounter").AddComponent<GUICaptureCounter>();
        foreach (string text in new[] { "CaptureText", "Text", "GoldText", "FoodText" })
            hudText(captureCounter.transform, text);

        Transform buttons = hudObject(hud, "Buttons").transform;

        UIButton shopButton = hudButton(buttons, "ShopButton", () => guiManager.showShop(string.Empty));
        hudImage(shopButton.transform, "NotificationBadge");
        hudText(shopButton.transform, "NotificationText");
        shopButton.gameObject.AddComponent<GUIShopButton>();
        showIn(shopButton.gameObject, EScene.Village);

        showIn(hudButton(buttons, "MapButton", guiManager.clickInMapButton).gameObject, EScene.Village);
        showIn(hudButton(buttons, "GoToVillage", guiManager.clickInGoToVillage).gameObject, EScene.None);

        UIButton battleLogButton = hudButton(buttons, "BattleLogButton", guiManager.showAttackHistory);
        hudImage(battleLogButton.transform, "NotificationBadge");
        hudText(battleLogButton.transform, "NotificationText");
        showIn(battleLogButton.gameObject, EScene.Village);

        hudButton(buttons, "SettingButton", null);
        hudButton(buttons, "GoToSectorButton", null);

        GameObject questGuyButton = hudButton(buttons, "QuestGuyButton", null).gameObject;
        hudImage(questGuyButton.transform, "gems");
        hudText(questGuyButton.transform, "Text");
        hudText(questGuyButton.transform, "TextTaken");
        GUIQuestButton questButton = questGuyButton.AddComponent<GUIQuestButton>();
        questButton._whereActive = new List<EScene> { EScene.None };
        questGuyButton.GetComponent<UIButton>().onClick.AddListener(questButton.clickInButton);

        GameObject marchButtons = hudObject(buttons, "MarchButtons");
        hudObject(marchButtons.transform, "BtnsContainer");
        hudObject(marchButtons.transform, "BottomLeft").transform.localPosition = new Vector3(-150f, -50f, 0f);
        hudObject(marchButtons.transform, "TopRight").transform.localPosition = new Vector3(150f, 50f, 0f);
        marchButtons.AddComponent<GUIMarchButtonsDispatcher>();

        foreach (string name in new[] { "QuestLogButton", "QuestCompletedLogButton" })
        {
            UIButton questLogButton = hudButton(buttons, name, guiManager.showQuestDialog);
            questLogButton.gameObject.AddComponent<CanvasGroup>();
            hudText(questLogButton.transform, "TaskInfoText");
            hudText(questLogButton.transform, "TaskInfoCounterText");
            questLogButton.gameObject.AddComponent<GUIQuestLogButton>();
        }

        UIButton inventoryButton = hudButton(buttons, "InventoryButton", guiManager.showItemDialog);
        hudImage(inventoryButton.transform, "NotificationBadge");
        hudText(inventoryButton.transform, "NotificationText");
        inventoryButton.gameObject.AddComponent<GUIItemInventoryButton>()._whereActive = new List<EScene> { EScene.Village };

        showIn(hudButton(buttons, "HomeButton", guiManager.clickInHomekbutton).gameObject, EScene.None);

        buildChat(hud, chatFont);
    }

    static void buildChat(Transform hud, TMP_FontAsset font)
    {
        GameObject chatObject = hudObject(hud, "Chat");
        GUIChat chat = chatObject.AddComponent<GUIChat>();
        chat._font = font;
        chat._fullSize = 600;
        chat._halfSize = 300;
        chat._maxCharacters = 100;
        chat._maxChat = 50;
        chat._playerNameColor = new Color(1f, 0.8f, 0.2f);

        hudButton(chatObject.transform, "BG", chat.clickInHide);
        Transform full = hudObject(chatObject.transform, "FullChat").transform;

        GameObject content = hudObject(full, "ChatContent");
        content.AddComponent<ScrollRect>();
        ((RectTransform)content.transform).sizeDelta = new Vector2(500f, 300f);
        ((RectTransform)hudObject(content.transform, "List").transform).sizeDelta = new Vector2(500f, 300f);
        hudObject(content.transform, "Scrollbar");

        GameObject input = hudObject(full, "InputField");
        input.AddComponent<Image>();
        input.AddComponent<InputField>();
        input.AddComponent<CanvasGroup>();
        hudButton(full, "SendButton", chat.clickInSend).gameObject.AddComponent<CanvasGroup>();

        GameObject chatBg = hudObject(full, "ChatBg");
        ((RectTransform)chatBg.transform).sizeDelta = new Vector2(520f, 300f);
        UIButton reduce = hudButton(chatBg.transform, "ReduceChat", chat.clickInButton);
        hudImage(reduce.transform, "ReduceChatGraphic/Arrow");
        hudButton(full, "EnableArea", chat.showFull);
    }

    static void buildShop(GUIManager guiManager, IAPHandler iapHandler)
    {
        GameObject shopObject = hudObject(guiManager.transform, "GUIShop");
        GUIShop shop = shopObject.AddComponent<GUIShop>();
        shop._iapHandler = iapHandler;
        iapHandler.onPurchaseFinish.AddListener(shop.purchaseFinish);
        foreach (string category in ShopBuildingCategories)
        {
            GameObject button = hudButton(shopObject.transform, "Dialog/Categories/" + category + "Category", null).gameObject;
            button.GetComponent<UIButton>().onClick.AddListener(() => shop.clickInShopButton(button));
            hudImage(button.transform, "NotificationBadge");
            hudText(button.transform, "NotificationNumber");
        }
        foreach (string category in ShopOtherCategories)
        {
            GameObject button = hudButton(shopObject.transform, "Dialog/Categories/" + category + "Category", null).gameObject;
            button.GetComponent<UIButton>().onClick.AddListener(() => shop.clickInShopButton(button));
        }
        hudButton(shopObject.transform, "Dialog/Header/CloseButton", shop.hide);

        GameObject shopDialogObject = hudObject(guiManager.transform, "GUIShopDialog");
        hudText(shopDialogObject.transform, "Dialog/Header/Text/Text");
        GameObject categories = hudObject(shopDialogObject.transform, "Dialog/Categories");
        ((RectTransform)categories.transform).sizeDelta = new Vector2(1000f, 300f);
        categories.AddComponent<ScrollRect>();
        UIList list = hudObject(categories.transform, "List").AddComponent<UIList>();
        list._orientation = UIList.ElementsOrientation.Horizontal;
        list._spaceBetween = 10f;
        GUIShopDialog shopDialog = shopDialogObject.AddComponent<GUIShopDialog>();
        hudButton(shopDialogObject.transform, "Dialog/Header/BackButton", shopDialog.hideAndOpenShop);
        hudButton(shopDialogObject.transform, "Dialog/Header/CloseButton", shopDialog.hide);
    }

    /// <summary>The dialogs that the buttons of the selected building open, named as the buttons name them.</summary>
    static void buildBuildingDialogs(Transform parent)
    {
        GameObject manager = hudObject(parent, "BuildingDialogs");

        GameObject info = buildingDialog(manager.transform, GUIManager.Dialogs.InfoDialog);
        hudText(info.transform, "Dialog/Content/DescriptionText");
        GUIInfoDataDialog infoDialog = info.AddComponent<GUIInfoDataDialog>();
        hudButton(info.transform, "Dialog/Header/CloseButton", infoDialog.hide);

        GameObject upgrade = buildingDialog(manager.transform, GUIManager.Dialogs.UpgradeDialog);
        hudText(upgrade.transform, "Dialog/Content/TimeText");
        UIButton upgradeButton = hudButton(upgrade.transform, "Dialog/Footer/UpgradeButton", null);
        hudText(upgradeButton.transform, "Text");
        GUIUpgradeDataDialog upgradeDialog = upgrade.AddComponent<GUIUpgradeDataDialog>();
        upgradeButton.onClick.AddListener(upgradeDialog.clickInUpgrade);
        hudButton(upgrade.transform, "Dialog/Header/CloseButton", upgradeDialog.hide);

        GameObject armyCamp = buildingDialog(manager.transform, GUIManager.Dialogs.ArmyCampInfoDialog);
        hudText(armyCamp.transform, "Dialog/Content/CapacityText");
        GUIArmyCampDataDialog armyCampDialog = armyCamp.AddComponent<GUIArmyCampDataDialog>();
        hudButton(armyCamp.transform, "Dialog/Header/CloseButton", armyCampDialog.hide);

        manager.AddComponent<GUIBuildingDialogManager>();
    }

    static GameObject buildingDialog(Transform parent, string name)
    {
        GameObject dialog = hudObject(parent, name);
        hudText(dialog.transform, "Dialog/Header/Text");
        return dialog;
    }

    static void buildBattleLogDialogs(Transform parent)
    {
        GUIBattleLogElement elementPrefab = Resources.Load<GUIBattleLogElement>("gui/battle_log/BattleLogElement");

        GameObject battleLog = hudObject(parent, "GUIBattleLogDialog");
        Transform common = hudObject(battleLog.transform, "Dialog/Content/Common").transform;
        hudObject(common, "RightContaint/NoData");
        Transform data = hudObject(common, "RightContaint/Data").transform;
        hudText(data, "PlayerName");
        hudText(data, "ExpCounter/Text");
        hudText(data, "DamageBg/DamagePercentage");
        foreach (string star in new[] { "star01", "star02", "star03" })
            hudImage(data, "DamageBg/DamageStars/" + star);
        hudText(data, "Resources/GoldAmount");
        hudText(data, "Resources/FoodAmount");
        verticalList(data, "SpellList")._orientation = UIList.ElementsOrientation.Horizontal;
        verticalList(data, "UnitList")._orientation = UIList.ElementsOrientation.Horizontal;
        hudObject(common, "LeftContaint/NoData");
        foreach (string scroll in new[] { "ScrollAttack", "ScrollDefense" })
        {
            hudObject(common, "LeftContaint/" + scroll).AddComponent<ScrollRect>();
            verticalList(common, "LeftContaint/" + scroll + "/List");
        }
        hudImage(battleLog.transform, "Dialog/Content/Tabs/AttackTab/Image");
        hudImage(battleLog.transform, "Dialog/Content/Tabs/DefenseTab/Image");

        GUIBattleLogDialog battleLogDialog = battleLog.AddComponent<GUIBattleLogDialog>();
        battleLogDialog._battleLogElemntPrefab = elementPrefab;
        battleLogDialog._battleLogUnitPrefab = Resources.Load<GUIBattleLogUnitUsed>("gui/battle_log/BattleLogUnitUsed");
        hudButton(battleLog.transform, "Dialog/Content/Tabs/AttackTab", battleLogDialog.clickInAttackTab);
        hudButton(battleLog.transform, "Dialog/Content/Tabs/DefenseTab", battleLogDialog.clickInDefenseTab);
        hudButton(data, "ReplayButton", battleLogDialog.clickViewReplay);
        hudButton(data, "ShareButton", battleLogDialog.clickShare);
        hudButton(battleLog.transform, "Dialog/Header/CloseButton", battleLogDialog.hide);

        GameObject alert = hudObject(parent, "GUIAlertBattleLog");
        hudImage(alert.transform, "Dialog/Content/MainImage");
        hudObject(alert.transform, "Dialog/Content/ListContainer/Scroll").AddComponent<ScrollRect>();
        verticalList(alert.transform, "Dialog/Content/ListContainer/Scroll/List");
        GUIAlertBattleLog alertBattleLog = alert.AddComponent<GUIAlertBattleLog>();
        alertBattleLog._battleLogElemntPrefab = elementPrefab;
        hudButton(alert.transform, "Dialog/Footer/OkButton", alertBattleLog.clickInOk);
    }

    static UIList verticalList(Transform parent, string path)
    {
        UIList list = hudObject(parent, path).AddComponent<UIList>();
        list._orientation = UIList.ElementsOrientation.Vertical;
        list._spaceBetween = 10f;
        return list;
    }

    /// <summary>The inventory ("ItemsDialog") and the active items with a counter and a list per item category.</summary>
    static void buildItemDialogs(Transform parent)
    {
        GameObject itemsObject = hudObject(parent, "ItemsDialog");
        hudObject(itemsObject.transform, "Dialog/Content/Scroll").AddComponent<ScrollRect>();
        hudObject(itemsObject.transform, "Dialog/Content/Scroll/List").AddComponent<UIList>()._spaceBetween = 10f;
        hudText(itemsObject.transform, "Dialog/Content/Selected/Name");
        hudText(itemsObject.transform, "Dialog/Content/Selected/Description");
        UIButton use = hudButton(itemsObject.transform, "Dialog/Content/Selected/UseButton", null);
        UIButton open = hudButton(itemsObject.transform, "Dialog/Content/Selected/OpenButton", null);
        UIButton destroy = hudButton(itemsObject.transform, "Dialog/Content/Selected/DestroyButton", null);
        GUIItemDialog items = itemsObject.AddComponent<GUIItemDialog>();
        use.onClick.AddListener(items.clickInUse);
        open.onClick.AddListener(items.clickInOpen);
        destroy.onClick.AddListener(items.clickInDestroy);
        hudButton(items.transform, "Dialog/Footer/ActiveItemsButton", items.clickInActiveItems);
        hudButton(items.transform, "Dialog/Header/CloseButton", items.hide);

        GameObject active = hudObject(parent, "ActiveItemDialog");
        for (EItemCategory category = EItemCategory.UNITS; category != EItemCategory.SIZE; category++)
        {
            string name = category.ToString().ToLower();
            hudText(active.transform, "Dialog/Content/TopPanel/" + name + "/amount");
            hudObject(active.transform, "Dialog/Content/BotPanel/" + name + "/Category/Scroll").AddComponent<ScrollRect>();
            hudObject(active.transform, "Dialog/Content/BotPanel/" + name + "/Category/Scroll/List").AddComponent<UIList>()._spaceBetween = 10f;
        }
        GUIActiveItemDialog activeItemDialog = active.AddComponent<GUIActiveItemDialog>();
        hudButton(active.transform, "Dialog/Header/BackButton", activeItemDialog.clickInBack);
    }

    static void buildGemsDialog(GUIManager guiManager)
    {
        GameObject gems = hudObject(guiManager.transform, "GemsDialog");
        hudText(gems.transform, "Dialog/Header/Text");
        hudText(gems.transform, "Dialog/Content/Text");
        GUIGemsDialog gemsDialog = gems.AddComponent<GUIGemsDialog>();
        hudButton(gems.transform, "Dialog/Footer/GoToShopButton", gemsDialog.clickInGoToShop);
        hudButton(gems.transform, "Dialog/Header/CloseButton", gemsDialog.hide);
    }

    static void buildQuestInfoDialog(Transform parent)
    {
        GameObject quest = hudObject(parent, "QuestInfoDialog");
        hudText(quest.transform, "Dialog/Header/Text");
        hudText(quest.transform, "Dialog/Content/TaskText");
        hudText(quest.transform, "Dialog/Content/CounterText");
        hudText(quest.transform, "Dialog/Content/RewardText");
        GUIQuestInfoVillageScene questDialog = quest.AddComponent<GUIQuestInfoVillageScene>();
        hudButton(quest.transform, "Dialog/Footer/CancelQuestButton", questDialog.clickInCancelQuest);
        hudButton(quest.transform, "Dialog/Footer/ClaimQuestButton", questDialog.clickInClaimQuest);
        hudButton(quest.transform, "Dialog/Header/CloseButton", questDialog.hide);
    }

    // ---- HUD building blocks ----
    /// <summary>The UI object at a path under parent, made on the way where missing.</summary>
    static GameObject hudObject(Transform parent, string path)
    {
        Transform t = parent;
        foreach (string name in path.Split('/'))
        {
            Transform next = t.Find(name);
            if (next == null)
            {
                next = new GameObject(name, typeof(RectTransform)).transform;
                next.SetParent(t, false);
            }
            t = next;
        }
        return t.gameObject;
    }

    static TextMeshProUGUI hudText(Transform parent, string path) { return hudObject(parent, path).AddComponent<TextMeshProUGUI>(); }
    static Image hudImage(Transform parent, string path) { return hudObject(parent, path).AddComponent<Image>(); }

    /// <summary>A button of the game (UIButton) with its image; a click calls onClick, when given.</summary>
    static UIButton hudButton(Transform parent, string path, UnityAction onClick)
    {
        GameObject go = hudObject(parent, path);
        go.AddComponent<Image>();
        UIButton button = go.AddComponent<UIButton>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>The HUD object shows only in the scenes of these open modes (EScene.None is the big map).</summary>
    static void showIn(GameObject go, params EScene[] scenes)
    {
        go.AddComponent<GUISceneActivation>()._whereActive = new List<EScene>(scenes);
    }
}
