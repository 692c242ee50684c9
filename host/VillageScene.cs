// The host's builder of VillageScene: its objects, with only the fields the code reads wired. The scene holds the HUD of
// the village and the big map (GUIManager with its counters, buttons, chat and popups), the GUI shared by both
// (BothGUIManager: messages and the confirmation dialog) and the building HUD that GUIManager lends to the selected
// building. GUIManager is added before the popups, whose Awake registers them with it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PelriTor.IAP;

public static partial class GameHost
{
    /// <summary>
    /// Building categories get a notification badge and number on their buttons, while the other
    /// categories do not.
    /// </summary>
    static readonly string[] ShopBuildingCategories = { "Army", "Defense", "Resource" };
    static readonly string[] ShopOtherCategories = { "Treasure", "Shield" };

    /// <summary>
    /// The order is the shared GUI, then the building HUD prefab and the IAP handler, then
    /// GUIManager with its prefab and shared-HUD fields, then everything built under GUIManager.
    /// The shop needs the IAP handler, and the chat needs the font made below.
    /// </summary>
    static void buildVillageScene()
    {
        new GameObject("VillageObjects");
        buildBothGUIManager();

        // The instance is renamed because Unity adds "(Clone)" to instantiated copies.
        GameObject sharedBuildingGUI = (GameObject)Object.Instantiate(Resources.Load<GameObject>("gui/BuildingHUD/SharedBuildingGUI"));
        sharedBuildingGUI.name = "SharedBuildingGUI";
        GameObject iapHandler = new GameObject("IAPHandler", typeof(IAPHandler));

        // The typeof(RectTransform) makes GUIManager a UI object, and the HUD, shop and dialogs
        // are all built under it.
        GUIManager guiManager = new GameObject("GUIManager", typeof(RectTransform)).AddComponent<GUIManager>();
        // Each prefab is loaded by its Resources path. The typed loads for the shop elements
        // return the component on the prefab rather than its GameObject.
        guiManager._prefabInventoryItem = Resources.Load<GameObject>("gui/inventory/InventoryItem");
        guiManager._prefabInventoryItemActive = Resources.Load<GameObject>("gui/inventory/ActiveItemElement");
        guiManager._prefabRouletteInventoryItem = Resources.Load<GameObject>("gui/inventory/RouletteInventoryItem");
        guiManager._prefabShopBuildingElemnt = Resources.Load<GUIShopBuildingElement>("gui/shop/ShopBuildingElement");
        guiManager._prefabShopResourceElemnt = Resources.Load<GUIShopResourceElement>("gui/shop/ShopResourceElement");
        guiManager._prefabShopBillingElemnt = Resources.Load<GUIShopBillingElement>("gui/shop/ShopBillingElement");
        guiManager._prefabShopShieldElemnt = Resources.Load<GUIShopShieldElement>("gui/shop/ShopShieldElement");
        // Passing true includes inactive children, so parts of the shared building HUD that are
        // hidden are still found.
        guiManager._sharedBuildingArrow = sharedBuildingGUI.GetComponentInChildren<MoveArrowParent>(true);
        guiManager._sharedConstructionButtons = sharedBuildingGUI.GetComponentInChildren<BHUDConstruction>(true);
        guiManager._sharedUpgradeBar = sharedBuildingGUI.GetComponentsInChildren<BHUDUpgradeBarParent>(true);
        // Only remove bars that are not also BHUDUpgradeBarParent are kept. A component of that
        // type therefore goes only to _sharedUpgradeBar, not to both lists.
        guiManager._sharedRemoveBar = System.Array.FindAll(sharedBuildingGUI.GetComponentsInChildren<BHUDRemoveBarParent>(true), bar => !(bar is BHUDUpgradeBarParent));
        guiManager._sharedBHUDNameText = sharedBuildingGUI.GetComponentsInChildren<BHUDNameParent>(true);
        guiManager._sharedBHUDLevelText = sharedBuildingGUI.GetComponentsInChildren<BHUDLevelParent>(true);

        // The font is made in memory, so no font asset is loaded. The same instance is given to
        // the chat message prefab and to GUIChat.
        TMP_FontAsset chatFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
        GameObject chatMessage = Resources.Load<GameObject>("gui/chat/ChatMessage");
        // The font is set on the loaded prefab itself, so chat messages instantiated from it
        // afterwards carry this font.
        chatMessage.GetComponentInChildren<TextMeshProUGUI>(true).font = chatFont;
        guiManager._prefabChatMessage = chatMessage;

        // The HUD, shop and dialogs are made only after GUIManager's fields are set, each under
        // GUIManager's transform.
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
        // Messages are a container for message instances made from _prefabMessage.
        GameObject both = new GameObject("BothGUIManager", typeof(RectTransform));
        child(both.transform, "PoolsContainer");
        GameObject messages = child(both.transform, "Messages");

        GUIConfirmationDialog confirmation = child(both.transform, "ConfirmationDialog").AddComponent<GUIConfirmationDialog>();
        Transform dialog = confirmation.transform;
        childText(dialog, "Dialog/Header/Text");
        childText(dialog, "Dialog/Content/Text");
        // Both confirmation buttons are made with no listener here. The accept button also carries
        // an Amount/Text label.
        UIButton accept = childButton(dialog, "Dialog/Footer/AcceptButton", null);
        childText(accept.transform, "Amount/Text");
        childButton(dialog, "Dialog/Footer/CancelButton", null);

        // BothGUIManager is added last and its three fields are wired by hand afterwards.
        BothGUIManager bothGUIManager = both.AddComponent<BothGUIManager>();
        bothGUIManager._prefabMessage = Resources.Load<GameObject>("gui/messages/Message");
        bothGUIManager._messagesContainer = messages.transform;
        bothGUIManager._confirmationDialog = confirmation;
    }

    // at the paths the tutorial and the popups look for
    static void buildHUD(GUIManager guiManager, TMP_FontAsset chatFont)
    {
        Transform hud = child(guiManager.transform, "HUD").transform;

        // Each entry names a counter object and its resource. Every counter gets a Text/Text child
        // and a GUIShopResourceCounter with _resource set, so, for example, Counters/GemsCounter
        // tracks EResource.GEMS.
        foreach (KeyValuePair<string, EResource> counter in new Dictionary<string, EResource> {
            { "GoldCounter", EResource.GOLD }, { "GemsCounter", EResource.GEMS }, { "FoodCounter", EResource.FOOD },
            { "PoblationCounter", EResource.POBLATION }, { "ManaCounter", EResource.MANA },
            { "BuilderCounter", EResource.BUILDER }, { "ExpCounter", EResource.EXPERIENCE } })
        {
            GameObject counterObject = child(hud, "Counters/" + counter.Key);
            childText(counterObject.transform, "Text/Text");
            counterObject.AddComponent<GUIShopResourceCounter>()._resource = counter.Value;
        }
        // The shield counter is only an empty object at its path.
        child(hud, "Counters/ShieldCounter");
        childText(hud, "Texts/PlayerName");

        // The capture counter gets four texts: CaptureText, Text, GoldText and FoodText.
        GUICaptureCounter captureCounter = child(hud, "CaptureCounter").AddComponent<GUICaptureCounter>();
        foreach (string text in new[] { "CaptureText", "Text", "GoldText", "FoodText" })
            childText(captureCounter.transform, text);

        Transform buttons = child(hud, "Buttons").transform;

        // The shop button opens the shop with an empty string as its argument.
        UIButton shopButton = childButton(buttons, "ShopButton", () => guiManager.showShop(string.Empty));
        childImage(shopButton.transform, "NotificationBadge");
        childText(shopButton.transform, "NotificationText");
        shopButton.gameObject.AddComponent<GUIShopButton>();
        // showIn adds a GUISceneActivation that lists where the button shows. Shop, Map and
        // BattleLog list Village, and GoToVillage and Home list EScene.None.
        showIn(shopButton.gameObject, EScene.Village);

        showIn(childButton(buttons, "MapButton", guiManager.clickInMapButton).gameObject, EScene.Village);
        showIn(childButton(buttons, "GoToVillage", guiManager.clickInGoToVillage).gameObject, EScene.None);

        UIButton battleLogButton = childButton(buttons, "BattleLogButton", guiManager.showAttackHistory);
        childImage(battleLogButton.transform, "NotificationBadge");
        childText(battleLogButton.transform, "NotificationText");
        showIn(battleLogButton.gameObject, EScene.Village);

        // The settings and sector buttons get no listener.
        childButton(buttons, "SettingButton", null);
        childButton(buttons, "GoToSectorButton", null);

        GameObject questGuyButton = childButton(buttons, "QuestGuyButton", null).gameObject;
        childImage(questGuyButton.transform, "gems");
        childText(questGuyButton.transform, "Text");
        childText(questGuyButton.transform, "TextTaken");
        // The listener is added after GUIQuestButton exists, because it calls that component's
        // method. _whereActive is set here to EScene.None directly, instead of through showIn.
        GUIQuestButton questButton = questGuyButton.AddComponent<GUIQuestButton>();
        questButton._whereActive = new List<EScene> { EScene.None };
        questGuyButton.GetComponent<UIButton>().onClick.AddListener(questButton.clickInButton);

        GameObject marchButtons = child(buttons, "MarchButtons");
        child(marchButtons.transform, "BtnsContainer");
        // The two corner markers are placed at (-150, -50) and (150, 50), so together they span a
        // 300 by 100 area centred on MarchButtons.
        child(marchButtons.transform, "BottomLeft").transform.localPosition = new Vector3(-150f, -50f, 0f);
        child(marchButtons.transform, "TopRight").transform.localPosition = new Vector3(150f, 50f, 0f);
        marchButtons.AddComponent<GUIMarchButtonsDispatcher>();

        // Both quest log buttons open the same quest dialog. Each gets a CanvasGroup, two texts
        // and its own GUIQuestLogButton.
        foreach (string name in new[] { "QuestLogButton", "QuestCompletedLogButton" })
        {
            UIButton questLogButton = childButton(buttons, name, guiManager.showQuestDialog);
            questLogButton.gameObject.AddComponent<CanvasGroup>();
            childText(questLogButton.transform, "TaskInfoText");
            childText(questLogButton.transform, "TaskInfoCounterText");
            questLogButton.gameObject.AddComponent<GUIQuestLogButton>();
        }

        UIButton inventoryButton = childButton(buttons, "InventoryButton", guiManager.showItemDialog);
        childImage(inventoryButton.transform, "NotificationBadge");
        childText(inventoryButton.transform, "NotificationText");
        // The inventory button's own component lists Village as where it is active.
        inventoryButton.gameObject.AddComponent<GUIItemInventoryButton>()._whereActive = new List<EScene> { EScene.Village };

        showIn(childButton(buttons, "HomeButton", guiManager.clickInHomekbutton).gameObject, EScene.None);

        buildChat(hud, chatFont);
    }

    /// <summary>
    /// Sets the chat's fields by hand: the shared font, sizes of 600 and 300, and limits of 100 and
    /// 50.
    /// </summary>
    static void buildChat(Transform hud, TMP_FontAsset font)
    {
        GameObject chatObject = child(hud, "Chat");
        GUIChat chat = chatObject.AddComponent<GUIChat>();
        chat._font = font;
        chat._fullSize = 600;
        chat._halfSize = 300;
        chat._maxCharacters = 100;
        chat._maxChat = 50;
        chat._playerNameColor = new Color(1f, 0.8f, 0.2f);

        // The background is a button that calls clickInHide.
        childButton(chatObject.transform, "BG", chat.clickInHide);
        Transform full = child(chatObject.transform, "FullChat").transform;

        GameObject content = child(full, "ChatContent");
        // The scroll area and its List are both 500 by 300.
        content.AddComponent<ScrollRect>();
        ((RectTransform)content.transform).sizeDelta = new Vector2(500f, 300f);
        ((RectTransform)child(content.transform, "List").transform).sizeDelta = new Vector2(500f, 300f);
        child(content.transform, "Scrollbar");

        // The input field gets its Image, InputField and CanvasGroup directly, without going
        // through childButton.
        GameObject input = child(full, "InputField");
        input.AddComponent<Image>();
        input.AddComponent<InputField>();
        input.AddComponent<CanvasGroup>();
        childButton(full, "SendButton", chat.clickInSend).gameObject.AddComponent<CanvasGroup>();

        GameObject chatBg = child(full, "ChatBg");
        ((RectTransform)chatBg.transform).sizeDelta = new Vector2(520f, 300f);
        UIButton reduce = childButton(chatBg.transform, "ReduceChat", chat.clickInButton);
        childImage(reduce.transform, "ReduceChatGraphic/Arrow");
        // EnableArea is a button that calls showFull.
        childButton(full, "EnableArea", chat.showFull);
    }

    /// <summary>
    /// The shop receives the IAP handler, and every finished purchase calls shop.purchaseFinish.
    /// </summary>
    static void buildShop(GUIManager guiManager, IAPHandler iapHandler)
    {
        GameObject shopObject = child(guiManager.transform, "GUIShop");
        GUIShop shop = shopObject.AddComponent<GUIShop>();
        shop._iapHandler = iapHandler;
        iapHandler.onPurchaseFinish.AddListener(shop.purchaseFinish);
        foreach (string category in ShopBuildingCategories)
        {
            GameObject button = childButton(shopObject.transform, "Dialog/Categories/" + category + "Category", null).gameObject;
            // button is declared inside the loop body, so each lambda captures that iteration's
            // own object, and clickInShopButton is told which category was clicked.
            button.GetComponent<UIButton>().onClick.AddListener(() => shop.clickInShopButton(button));
            childImage(button.transform, "NotificationBadge");
            childText(button.transform, "NotificationNumber");
        }
        foreach (string category in ShopOtherCategories)
        {
            GameObject button = childButton(shopObject.transform, "Dialog/Categories/" + category + "Category", null).gameObject;
            button.GetComponent<UIButton>().onClick.AddListener(() => shop.clickInShopButton(button));
        }
        childButton(shopObject.transform, "Dialog/Header/CloseButton", shop.hide);

        // The shop dialog's categories form a horizontal list 1000 by 300 with 10 between
        // elements. Back hides the dialog and reopens the shop.
        GameObject shopDialogObject = child(guiManager.transform, "GUIShopDialog");
        childText(shopDialogObject.transform, "Dialog/Header/Text/Text");
        GameObject categories = child(shopDialogObject.transform, "Dialog/Categories");
        ((RectTransform)categories.transform).sizeDelta = new Vector2(1000f, 300f);
        categories.AddComponent<ScrollRect>();
        UIList list = child(categories.transform, "List").AddComponent<UIList>();
        list._orientation = UIList.ElementsOrientation.Horizontal;
        list._spaceBetween = 10f;
        GUIShopDialog shopDialog = shopDialogObject.AddComponent<GUIShopDialog>();
        childButton(shopDialogObject.transform, "Dialog/Header/BackButton", shopDialog.hideAndOpenShop);
        childButton(shopDialogObject.transform, "Dialog/Header/CloseButton", shopDialog.hide);
    }

    // named as the buttons of the selected building name them
    static void buildBuildingDialogs(Transform parent)
    {
        GameObject manager = child(parent, "BuildingDialogs");

        // Each dialog's name comes from GUIManager.Dialogs. Its component is added before its
        // close button, because hide is bound from it.
        GameObject info = buildingDialog(manager.transform, GUIManager.Dialogs.InfoDialog);
        childText(info.transform, "Dialog/Content/DescriptionText");
        GUIInfoDataDialog infoDialog = info.AddComponent<GUIInfoDataDialog>();
        childButton(info.transform, "Dialog/Header/CloseButton", infoDialog.hide);

        GameObject upgrade = buildingDialog(manager.transform, GUIManager.Dialogs.UpgradeDialog);
        childText(upgrade.transform, "Dialog/Content/TimeText");
        UIButton upgradeButton = childButton(upgrade.transform, "Dialog/Footer/UpgradeButton", null);
        childText(upgradeButton.transform, "Text");
        GUIUpgradeDataDialog upgradeDialog = upgrade.AddComponent<GUIUpgradeDataDialog>();
        // The upgrade button is made before the dialog component and is wired once that component
        // exists.
        upgradeButton.onClick.AddListener(upgradeDialog.clickInUpgrade);
        childButton(upgrade.transform, "Dialog/Header/CloseButton", upgradeDialog.hide);

        GameObject armyCamp = buildingDialog(manager.transform, GUIManager.Dialogs.ArmyCampInfoDialog);
        childText(armyCamp.transform, "Dialog/Content/CapacityText");
        GUIArmyCampDataDialog armyCampDialog = armyCamp.AddComponent<GUIArmyCampDataDialog>();
        childButton(armyCamp.transform, "Dialog/Header/CloseButton", armyCampDialog.hide);

        // The dialog manager is added after all three dialogs exist under it.
        manager.AddComponent<GUIBuildingDialogManager>();
    }

    static GameObject buildingDialog(Transform parent, string name)
    {
        GameObject dialog = child(parent, name);
        childText(dialog.transform, "Dialog/Header/Text");
        return dialog;
    }

    static void buildBattleLogDialogs(Transform parent)
    {
        // The element prefab is loaded once and given to both the battle log dialog and the alert.
        GUIBattleLogElement elementPrefab = Resources.Load<GUIBattleLogElement>("gui/battle_log/BattleLogElement");

        GameObject battleLog = child(parent, "GUIBattleLogDialog");
        Transform common = child(battleLog.transform, "Dialog/Content/Common").transform;
        child(common, "RightContaint/NoData");
        Transform data = child(common, "RightContaint/Data").transform;
        childText(data, "PlayerName");
        childText(data, "ExpCounter/Text");
        childText(data, "DamageBg/DamagePercentage");
        foreach (string star in new[] { "star01", "star02", "star03" })
            childImage(data, "DamageBg/DamageStars/" + star);
        childText(data, "Resources/GoldAmount");
        childText(data, "Resources/FoodAmount");
        // verticalList sets vertical orientation with a spacing of 10. These two lists then switch
        // to horizontal and keep the spacing.
        verticalList(data, "SpellList")._orientation = UIList.ElementsOrientation.Horizontal;
        verticalList(data, "UnitList")._orientation = UIList.ElementsOrientation.Horizontal;
        child(common, "LeftContaint/NoData");
        // The attack and defense scrolls each get a ScrollRect with a vertical list inside.
        foreach (string scroll in new[] { "ScrollAttack", "ScrollDefense" })
        {
            child(common, "LeftContaint/" + scroll).AddComponent<ScrollRect>();
            verticalList(common, "LeftContaint/" + scroll + "/List");
        }
        childImage(battleLog.transform, "Dialog/Content/Tabs/AttackTab/Image");
        childImage(battleLog.transform, "Dialog/Content/Tabs/DefenseTab/Image");

        // The dialog component and its prefabs are set before the tab, replay, share and close
        // buttons bind its methods.
        GUIBattleLogDialog battleLogDialog = battleLog.AddComponent<GUIBattleLogDialog>();
        battleLogDialog._battleLogElemntPrefab = elementPrefab;
        battleLogDialog._battleLogUnitPrefab = Resources.Load<GUIBattleLogUnitUsed>("gui/battle_log/BattleLogUnitUsed");
        childButton(battleLog.transform, "Dialog/Content/Tabs/AttackTab", battleLogDialog.clickInAttackTab);
        childButton(battleLog.transform, "Dialog/Content/Tabs/DefenseTab", battleLogDialog.clickInDefenseTab);
        childButton(data, "ReplayButton", battleLogDialog.clickViewReplay);
        childButton(data, "ShareButton", battleLogDialog.clickShare);
        childButton(battleLog.transform, "Dialog/Header/CloseButton", battleLogDialog.hide);

        // The alert shows battle log elements in a vertical scrolling list and closes through its
        // Ok button.
        GameObject alert = child(parent, "GUIAlertBattleLog");
        childImage(alert.transform, "Dialog/Content/MainImage");
        child(alert.transform, "Dialog/Content/ListContainer/Scroll").AddComponent<ScrollRect>();
        verticalList(alert.transform, "Dialog/Content/ListContainer/Scroll/List");
        GUIAlertBattleLog alertBattleLog = alert.AddComponent<GUIAlertBattleLog>();
        alertBattleLog._battleLogElemntPrefab = elementPrefab;
        childButton(alert.transform, "Dialog/Footer/OkButton", alertBattleLog.clickInOk);
    }

    /// <summary>
    /// The list runs vertically with 10 between elements, and the list is returned so callers can
    /// change it.
    /// </summary>
    static UIList verticalList(Transform parent, string path)
    {
        UIList list = child(parent, path).AddComponent<UIList>();
        list._orientation = UIList.ElementsOrientation.Vertical;
        list._spaceBetween = 10f;
        return list;
    }

    static void buildItemDialogs(Transform parent)
    {
        // The three action buttons are made first and wired after GUIItemDialog is added.
        GameObject itemsObject = child(parent, "ItemsDialog");
        child(itemsObject.transform, "Dialog/Content/Scroll").AddComponent<ScrollRect>();
        child(itemsObject.transform, "Dialog/Content/Scroll/List").AddComponent<UIList>()._spaceBetween = 10f;
        childText(itemsObject.transform, "Dialog/Content/Selected/Name");
        childText(itemsObject.transform, "Dialog/Content/Selected/Description");
        UIButton use = childButton(itemsObject.transform, "Dialog/Content/Selected/UseButton", null);
        UIButton open = childButton(itemsObject.transform, "Dialog/Content/Selected/OpenButton", null);
        UIButton destroy = childButton(itemsObject.transform, "Dialog/Content/Selected/DestroyButton", null);
        GUIItemDialog items = itemsObject.AddComponent<GUIItemDialog>();
        use.onClick.AddListener(items.clickInUse);
        open.onClick.AddListener(items.clickInOpen);
        destroy.onClick.AddListener(items.clickInDestroy);
        childButton(items.transform, "Dialog/Footer/ActiveItemsButton", items.clickInActiveItems);
        childButton(items.transform, "Dialog/Header/CloseButton", items.hide);

        GameObject active = child(parent, "ActiveItemDialog");
        // Steps through each enum value from UNITS up to, but not including, SIZE. Each value's
        // name is lowercased to form its paths, so UNITS gives ".../units/amount".
        for (EItemCategory category = EItemCategory.UNITS; category != EItemCategory.SIZE; category++)
        {
            string name = category.ToString().ToLower();
            childText(active.transform, "Dialog/Content/TopPanel/" + name + "/amount");
            child(active.transform, "Dialog/Content/BotPanel/" + name + "/Category/Scroll").AddComponent<ScrollRect>();
            child(active.transform, "Dialog/Content/BotPanel/" + name + "/Category/Scroll/List").AddComponent<UIList>()._spaceBetween = 10f;
        }
        GUIActiveItemDialog activeItemDialog = active.AddComponent<GUIActiveItemDialog>();
        childButton(active.transform, "Dialog/Header/BackButton", activeItemDialog.clickInBack);
    }

    /// <summary>
    /// The gems dialog's go-to-shop and close buttons both bind methods of GUIGemsDialog.
    /// </summary>
    static void buildGemsDialog(GUIManager guiManager)
    {
        GameObject gems = child(guiManager.transform, "GemsDialog");
        childText(gems.transform, "Dialog/Header/Text");
        childText(gems.transform, "Dialog/Content/Text");
        GUIGemsDialog gemsDialog = gems.AddComponent<GUIGemsDialog>();
        childButton(gems.transform, "Dialog/Footer/GoToShopButton", gemsDialog.clickInGoToShop);
        childButton(gems.transform, "Dialog/Header/CloseButton", gemsDialog.hide);
    }

    static void buildQuestInfoDialog(Transform parent)
    {
        GameObject quest = child(parent, "QuestInfoDialog");
        childText(quest.transform, "Dialog/Header/Text");
        childText(quest.transform, "Dialog/Content/TaskText");
        childText(quest.transform, "Dialog/Content/CounterText");
        childText(quest.transform, "Dialog/Content/RewardText");
        // The cancel, claim and close buttons are bound after the quest component is added.
        GUIQuestInfoVillageScene questDialog = quest.AddComponent<GUIQuestInfoVillageScene>();
        childButton(quest.transform, "Dialog/Footer/CancelQuestButton", questDialog.clickInCancelQuest);
        childButton(quest.transform, "Dialog/Footer/ClaimQuestButton", questDialog.clickInClaimQuest);
        childButton(quest.transform, "Dialog/Header/CloseButton", questDialog.hide);
    }

    // EScene.None is the big map
    static void showIn(GameObject go, params EScene[] scenes)
    {
        // The params array is copied into a new List. Every shown call passes a single scene.
        go.AddComponent<GUISceneActivation>()._whereActive = new List<EScene>(scenes);
    }
}
