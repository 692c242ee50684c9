/*
 * Buys, uses and throws away things through the shop and inventory dialogs of a booted game. Each
 * outcome is checked against the player's resources, army or buildings, the dialog rows and texts
 * from the CSV models, and the command the server printed. received pulls the argument string of
 * every printed command POST of one kind. serverLines copies the shared list under its lock, and
 * tap, accept, visible, rows and text reach the UI by GameObject path. Two tests load only the
 * tables, and one boots on a game state edited with servedWith.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarnoVik.Game;
using PelriTor.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// The copy lets LINQ run without holding the lock while the reader thread keeps adding.
    /// </summary>
    List<string> serverLines()
    {
        lock (_serverLines) return new List<string>(_serverLines);
    }

    /// <summary>
    /// Waits up to 300 frames for at least one matching line, then returns each line's text between
    /// the prefix and the next quote. For example, POST /api/v1/cmd
    /// {"cmd":{"c":"7","a":"80,12,30"}} gives "80,12,30". If nothing arrives, the list is empty
    /// after the whole wait, which the Assert.Empty checks rely on.
    /// </summary>
    List<string> received(CMD cmd)
    {
        string prefix = "POST /api/v1/cmd {\"cmd\":{\"c\":\"" + (int)cmd + "\",\"a\":\"";
        frames(() => serverLines().Any(l => l.StartsWith(prefix)), 300);
        return serverLines().Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length, l.IndexOf('"', prefix.Length) - prefix.Length)).ToList();
    }

    static void tap(string path)
    {
        GameObject target = GameObject.Find(path);
        Assert.True(target != null, "no " + path);
        tap(target);
    }

    /// <summary>
    /// Five frames after each tap let the dialog react before the next lookup.
    /// </summary>
    static void tap(GameObject target)
    {
        Assert.True(EventSystem.Tap(target), "no tap on " + target.name);
        frames(() => false, 5);
    }

    static void accept()
    {
        tap("BothGUIManager/ConfirmationDialog/Dialog/Footer/AcceptButton");
    }

    static bool visible(string path)
    {
        return GameObject.Find(path) != null;
    }

    /// <summary>
    /// Names of the direct children in their order, which the dialogs use as row names.
    /// </summary>
    static List<string> rows(string list)
    {
        return GameObject.Find(list).transform.Cast<Transform>().Select(t => t.name).ToList();
    }

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
    }

    static Player player()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer();
    }

    static int resource(EResource resource)
    {
        return player().getResourceM().getCurrentValue(resource);
    }

    static int amountBuilt(TID tid)
    {
        return Singleton<BattleMap>.Instance.getAllBuidings().Count(b => b.buildingModel.TID == tid);
    }

    static void openShop(string category)
    {
        tap("ShopButton");
        tap("GUIShop/Dialog/Categories/" + category + "Category");
    }

    const string ShopRows = "GUIShopDialog/Dialog/Categories/List";

    [Fact]
    public void theShopOpensOnEachCategoryWithTheRowsOfTheCSVData()
    {
        boot();
        GUIShop shop = Singleton<GUIManager>.Instance.getGUIShop();
        GUIShopDialog dialog = shop.transform.parent.Find("GUIShopDialog").GetComponent<GUIShopDialog>();
        tap("ShopButton");
        Assert.True(shop.isVisible());

        // Collects the rows of the three building categories and compares them sorted, since
        // category order and row order differ from the tables' order.
        List<string> buildings = new List<string>();
        foreach (string category in new[] { "Army", "Defense", "Resource" })
        {
            tap("GUIShop/Dialog/Categories/" + category + "Category");
            Assert.True(dialog.isVisible());
            Assert.False(shop.isVisible());
            Assert.Equal(category, text("GUIShopDialog/Dialog/Header/Text/Text"));
            buildings.AddRange(rows(ShopRows));
            if (category == "Defense")
                Assert.Equal(BuildingModel.getByTID(TID.TID_BUILDING_ARCHER_TOWER, 1).BuildCost.ToString(), text(ShopRows + "/Archer Tower/Cost/Text"));
            tap("GUIShopDialog/Dialog/Header/BackButton");
            Assert.True(shop.isVisible());
        }
        // Both the building and the trap tables feed the shop; the level-1 rows marked
        // AvailableInShop are the expected names.
        IEnumerable<string> sold = BuildingModel.getAllExcelRowsFirstLevel().Where(m => m.AvailableInShop).Select(m => m.Name)
            .Concat(TrapModel.getAllExcelRowsFirstLevel().Where(m => m.AvailableInShop).Select(m => m.Name));
        Assert.Equal(sold.OrderBy(n => n), buildings.OrderBy(n => n));

        tap("GUIShop/Dialog/Categories/ShieldCategory");
        Assert.Equal(ShieldModel.getAllExcelRows().Where(m => m.ShowInShop).Select(m => m.Name), rows(ShopRows));
        Assert.Equal(ShieldModel.FindByName("Shield 1 Day").Gems.ToString(), text(ShopRows + "/Shield 1 Day/Cost/Text"));
        tap("GUIShopDialog/Dialog/Header/BackButton");

        tap("GUIShop/Dialog/Categories/TreasureCategory");
        List<string> treasure = rows(ShopRows);
        // The billing rows come first in table order, and extra rows such as "Gold 10%" follow
        // them.
        Assert.Equal(BillingShopModel.getAllExcelRows().Select(m => m.Name), treasure.Take(BillingShopModel.getAllExcelRows().Count));
        Assert.Contains("Gold 10%", treasure);
    }

    [Fact]
    public void aBuildingBoughtInTheShopIsPaidAndPlacedOnTheMap()
    {
        boot();
        BuildingModel archerTower = BuildingModel.getByTID(TID.TID_BUILDING_ARCHER_TOWER, 1);
        int gold = resource(EResource.GOLD);
        int built = amountBuilt(TID.TID_BUILDING_ARCHER_TOWER);

        openShop("Defense");
        // Tapping a row only starts placement: the dialog closes and gold stays the same until
        // AcceptButton.
        tap(ShopRows + "/Archer Tower");
        Assert.False(visible("GUIShopDialog"));
        Assert.True(visible("SharedBuildingGUI/ConstructionButtons"));
        Assert.Equal(gold, resource(EResource.GOLD));

        tap("SharedBuildingGUI/ConstructionButtons/AcceptButton");
        Assert.Equal(gold - archerTower.BuildCost, resource(EResource.GOLD));
        Assert.Equal(built + 1, amountBuilt(TID.TID_BUILDING_ARCHER_TOWER));
        Building placed = Singleton<BattleMap>.Instance.getAllBuidings().Last(b => b.buildingModel.TID == TID.TID_BUILDING_ARCHER_TOWER);
        // The BuyBuilding arguments are the TID and the placed cell, as "tid,x,y".
        Assert.Equal(new[] { (int)TID.TID_BUILDING_ARCHER_TOWER + "," + placed.cell.x + "," + placed.cell.y }, received(CMD.BuyBuilding));
    }

    [Fact]
    public void resourcesBoughtWithGemsReachTheStorageAndTheServer()
    {
        boot();
        int gems = resource(EResource.GEMS);
        int gold = resource(EResource.GOLD);

        openShop("Treasure");
        string amount = text(ShopRows + "/Gold 10%/Amount/Text");
        string price = text(ShopRows + "/Gold 10%/Cost/Text");
        // The offered amount is a tenth of the gold capacity by integer division, for example
        // 15005 gives 1500.
        Assert.Equal(player().getResourceM().getMaxValue(EResource.GOLD) / 10, int.Parse(amount));
        tap(ShopRows + "/Gold 10%");
        Assert.Equal(price, text("BothGUIManager/ConfirmationDialog/Dialog/Footer/AcceptButton/Amount/Text"));
        accept();

        Assert.Equal(gems - int.Parse(price), resource(EResource.GEMS));
        Assert.Equal(gold + int.Parse(amount), resource(EResource.GOLD));
        Assert.Equal(new[] { (int)TID.TID_GOLD + "," + amount }, received(CMD.BuyResources));
    }

    [Fact]
    public void aShieldBoughtWithGemsProtectsTheVillageOnTheServer()
    {
        boot();
        ShieldModel shield = ShieldModel.FindByName("Shield 1 Day");
        int gems = resource(EResource.GEMS);

        openShop("Shield");
        tap(ShopRows + "/Shield 1 Day");
        accept();

        Assert.Equal(gems - shield.Gems, resource(EResource.GEMS));
        double shieldEnd = player().getPlayerInfo().getShieldCT();
        // The shield ends the shield's hours after now, within 1 s; for 24 hours that is now +
        // 86400.
        Assert.Equal(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + shield.TimeH * 3600, shieldEnd, 1.0);
        Assert.Equal(new[] { ((int)shield.TID).ToString() }, received(CMD.BuyShield));
        // The server also printed a socket NodeUpdate line carrying the same end time under "sct".
        Assert.Contains(serverLines(), l => l.StartsWith("socket NodeUpdate") && l.Contains("\"sct\":\"" + shieldEnd + "\""));
    }

    [Fact]
    public void aGemsPackOfTheStoreIsGrantedOnlyWhenThePurchaseIsPaid()
    {
        boot();
        BillingShopModel pack = BillingShopModel.FindByName("gems_pack_1", 1);
        int gems = resource(EResource.GEMS);

        openShop("Treasure");
        tap(ShopRows + "/gems_pack_1");
        // Tapping a store pack only starts a purchase: no gems are given, a red purchase error
        // shows, and nothing reaches the server.
        Assert.Equal(gems, resource(EResource.GEMS));
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_PURCHASE_ERROR), messages(Color.red));
        Assert.Empty(received(CMD.AddResource));

        IAPHandler store = GameObject.Find("IAPHandler").GetComponent<IAPHandler>();
        // Invoking onPurchaseFinish with true and the pack's product reports a paid purchase,
        // which grants the pack's diamonds and sends AddResource.
        store.onPurchaseFinish.Invoke(true, store.getProductByID(pack.Name));
        Assert.Equal(gems + pack.Diamonds, resource(EResource.GEMS));
        Assert.Equal(new[] { "0,0," + pack.Diamonds }, received(CMD.AddResource));
    }

    [Fact]
    public void aPurchaseWithoutEnoughGemsOrPastTheTownHallLimitChangesNothing()
    {
        boot();
        ShieldModel shield = ShieldModel.FindByName("Shield 7 Days");
        // One gem short of the 7-day shield, so the purchase must fail and open GemsDialog
        // instead.
        player().getResourceM().setCurrentValue(EResource.GEMS, shield.Gems - 1);
        double shieldEnd = player().getPlayerInfo().getShieldCT();

        openShop("Shield");
        tap(ShopRows + "/Shield 7 Days");
        accept();
        Assert.True(visible("GemsDialog"));
        Assert.Equal(shield.Gems - 1, resource(EResource.GEMS));
        Assert.Equal(shieldEnd, player().getPlayerInfo().getShieldCT());
        tap("GemsDialog/Dialog/Footer/GoToShopButton");
        Assert.True(visible(ShopRows + "/gems_pack_1"));
        tap("GUIShopDialog/Dialog/Header/CloseButton");

        int gold = resource(EResource.GOLD);
        int built = amountBuilt(TID.TID_BUILDING_MORTAR);
        openShop("Defense");
        // The Mortar row reads "n/n", meaning the town hall allows no more, so the tap only shows
        // the maximum-buildings message.
        Assert.Equal(built + "/" + built, text(ShopRows + "/Mortar/Amount/Text"));
        tap(ShopRows + "/Mortar");
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_YOU_HAVE_MAXIMUM_NUMBER_BUILDING), messages(Color.red));
        Assert.Equal(built, amountBuilt(TID.TID_BUILDING_MORTAR));
        // The Chicken Trap is also at "1/1", and its message asks for town hall level 3.
        Assert.Equal("1/1", text(ShopRows + "/Chicken Trap/Amount/Text"));
        tap(ShopRows + "/Chicken Trap");
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_BUILD_MORE, new KeyValuePair<string, string>("<level>", "3")), messages(Color.red));
        Assert.False(visible("SharedBuildingGUI/ConstructionButtons"));
        Assert.Equal(gold, resource(EResource.GOLD));
        // Each received call waits its full 300 frames, so both lists being empty shows neither
        // refusal reached the server.
        Assert.Empty(received(CMD.BuyShield).Concat(received(CMD.BuyBuilding)));
    }

    [Fact]
    public void theGemPriceOfAResourceAmountFollowsTheGlobalsTable()
    {
        loadTables();
        // Fixed points of the gem price: 50 and 100 cost 1 gem, 1000 cost 5, 5500 cost 15 and
        // 10000 cost 25.
        Assert.Equal(1, GlobalsModel.getGemsForResource(50));
        Assert.Equal(1, GlobalsModel.getGemsForResource(100));
        Assert.Equal(5, GlobalsModel.getGemsForResource(1000));
        Assert.Equal(15, GlobalsModel.getGemsForResource(5500));
        Assert.Equal(25, GlobalsModel.getGemsForResource(10000));
    }

    const string ItemCards = "ItemsDialog/Dialog/Content/Scroll/List";

    static void select(string card)
    {
        tap(ItemCards + "/" + card);
        Assert.True(visible("ItemsDialog/Dialog/Content/Selected"));
    }

    static ItemInventory inventory()
    {
        return player().getItemInventory();
    }

    [Fact]
    public void theInventoryShowsACardForEachSlotOfTheServedInventory()
    {
        boot();
        tap("InventoryButton");
        Assert.True(visible("ItemsDialog"));

        SimpleJSON.JSONNode served = SimpleJSON.JSONNode.Parse(File.ReadAllText(ServedGameState))["ii"];
        List<string> expected = new List<string>();
        // The expected cards are the names of served items whose "ct" is 0, then "Empty" up to the
        // "k" count, then "Lock" up to ITEM_MAX_STORAGE. For example, three such items, k of 5 and
        // a storage of 8 give 3 names, 2 Empty and 3 Lock.
        for (int i = 0; i < served["i"].Count; i++)
            if (served["i"][i]["ct"].AsInt == 0)
                expected.Add(ItemModel.getByTID((TID)served["i"][i]["t"].AsInt, served["i"][i]["l"].AsInt).Name);
        while (expected.Count < served["k"].AsInt) expected.Add("Empty");
        while (expected.Count < GlobalsModel.FindByName(GlobalsModel.ITEM_MAX_STORAGE).NumberValue) expected.Add("Lock");
        Assert.Equal(expected, rows(ItemCards));

        // A chest card offers Open but not Use, and tapping an empty card clears the selection.
        select("Units Chest");
        Assert.Equal(TextModel.findByNameAndReplaceLbs("TID_ITEM_CHEST_UNITS_INFO"), text("ItemsDialog/Dialog/Content/Selected/Description"));
        Assert.True(visible("ItemsDialog/Dialog/Content/Selected/OpenButton"));
        Assert.False(visible("ItemsDialog/Dialog/Content/Selected/UseButton"));
        tap(ItemCards + "/Empty");
        Assert.False(visible("ItemsDialog/Dialog/Content/Selected"));
    }

    [Fact]
    public void aUnitItemUsedFromTheInventoryJoinsTheArmy()
    {
        boot();
        ItemModel savages = ItemModel.getByTID(TID.TID_ITEM_SAVAGES, 1);
        UnitInfoController army = player().getAttackAvaliableUnitsSys().getUnitInfoController();
        int before = army.getCount(TID.TID_SAVAGE);

        tap("InventoryButton");
        select("Savages");
        tap("ItemsDialog/Dialog/Content/Selected/UseButton");

        // The army grows by the item's UnitCount, the card leaves the inventory and the item joins
        // the active unit items.
        Assert.Equal(before + savages.UnitCount, army.getCount(TID.TID_SAVAGE));
        Assert.DoesNotContain("Savages", rows(ItemCards));
        Assert.Contains(inventory().getAllActiveItems()[EItemCategory.UNITS].getActiveItems(), i => i.getTID() == TID.TID_ITEM_SAVAGES);
        Assert.Equal(new[] { "1" }, received(CMD.UseItem));
        // Waits up to 300 frames for an entity with this id to exist after the item's use.
        Assert.True(frames(() => Singleton<EntityManager>.Instance.getEntityFromID(100000000) != null));
    }

    [Fact]
    public void aBuildingItemUsedFromTheInventoryStandsInTheVillage()
    {
        boot();
        int towers = amountBuilt(TID.TID_BUILDING_ANCIENT_DART_TOWER);

        tap("InventoryButton");
        select("Ancient Dart Tower");
        tap("ItemsDialog/Dialog/Content/Selected/UseButton");

        Assert.Equal(towers + 1, amountBuilt(TID.TID_BUILDING_ANCIENT_DART_TOWER));
        Building tower = Singleton<BattleMap>.Instance.getAllBuidings().Last(b => b.buildingModel.TID == TID.TID_BUILDING_ANCIENT_DART_TOWER);
        // The UseItem arguments end with the cell the tower was placed on.
        Assert.Equal(new[] { "80," + tower.cell.x + "," + tower.cell.y }, received(CMD.UseItem));
        Assert.True(frames(() => Singleton<EntityManager>.Instance.getEntityFromID(100000000) == tower));
    }

    [Fact]
    public void aChestOpenedFromTheInventoryGivesTheItemItHolds()
    {
        boot();
        // Remembers the first chest and its slot, so the opened item can be checked in the same
        // slot with the same ID.
        Item chest = inventory().getAllItems().First(i => i.getModel().ContainsItem);
        int slot = inventory().getAllItems().IndexOf(chest);

        tap("InventoryButton");
        select("Units Chest");
        tap("ItemsDialog/Dialog/Content/Selected/OpenButton");

        Item opened = inventory().getAllItems()[slot];
        Assert.Equal(chest.getContainsItemModel(), opened.getModel());
        Assert.Equal(chest.getID(), opened.getID());
        Assert.Equal(opened.getName(), text("ItemsDialog/Dialog/Content/Selected/Name"));
        Assert.Equal(opened.getModel().Name, rows(ItemCards)[slot]);
        Assert.Equal(new[] { chest.getID().ToString() }, received(CMD.OpenItem));
        // Ten more frames let any error lines reach the log before mismatches is checked.
        frames(10);
        Assert.Empty(mismatches());
    }

    [Fact]
    public void anItemIsThrownAwayOnlyOnceThePlayerConfirms()
    {
        boot();
        tap("InventoryButton");
        select("Extra Battle Gold");
        tap("ItemsDialog/Dialog/Content/Selected/DestroyButton");
        // Cancelling the confirmation keeps the item, and only an accepted confirmation removes
        // it.
        tap("BothGUIManager/ConfirmationDialog/Dialog/Footer/CancelButton");
        Assert.Contains("Extra Battle Gold", rows(ItemCards));

        tap("ItemsDialog/Dialog/Content/Selected/DestroyButton");
        accept();
        Assert.DoesNotContain("Extra Battle Gold", rows(ItemCards));
        Assert.DoesNotContain(inventory().getAllItems(), i => i.getTID() == TID.TID_ITEM_EXTRA_BATTLE_GOLD_NORMAL);
    }

    [Fact]
    public void theActiveItemsDialogCountsItsItemsAndThrowsAwayTheOneChosen()
    {
        boot();
        ItemCategory buildings = inventory().getAllActiveItems()[EItemCategory.BUILDINGS];
        // The served inventory already holds one active building item, and using the tower adds a
        // second at index 1.
        Item served = buildings.getActiveItems()[0];
        tap("InventoryButton");
        select("Ancient Dart Tower");
        tap("ItemsDialog/Dialog/Content/Selected/UseButton");
        Item used = buildings.getActiveItems()[1];

        tap("ItemsDialog/Dialog/Footer/ActiveItemsButton");
        string list = "ActiveItemDialog/Dialog/Content/BotPanel/buildings/Category/Scroll/List";
        Assert.Equal("2/" + buildings.getMaxValue(), text("ActiveItemDialog/Dialog/Content/TopPanel/buildings/amount"));
        Assert.Equal(2, GameObject.Find(list).transform.childCount);

        // Removing the second row, after confirming, leaves only the served item, and the used
        // item's entity no longer exists.
        tap(GameObject.Find(list).transform.GetChild(1).Find("RemoveButton").gameObject);
        accept();
        frames(() => false, 2);
        Assert.Equal("1/" + buildings.getMaxValue(), text("ActiveItemDialog/Dialog/Content/TopPanel/buildings/amount"));
        Assert.Equal(new List<Item> { served }, buildings.getActiveItems());
        Assert.Equal(served, GameObject.Find(list).GetComponentInChildren<GUIActiveItemElement>().getItem());
        Assert.Null(Singleton<EntityManager>.Instance.getEntityFromID(used.getBehavior().getAffectedEntitiesID()[0]));
    }

    [Fact]
    public void anItemBeyondTheCapacityOfItsCategoryStaysInTheInventory()
    {
        boot();
        ItemCategory buildings = inventory().getAllActiveItems()[EItemCategory.BUILDINGS];
        tap("InventoryButton");
        select("Ancient Dart Tower");
        tap("ItemsDialog/Dialog/Content/Selected/UseButton");
        // After one use the building category is full, so a second tower is refused with a red
        // message and no further UseItem.
        Assert.Equal(buildings.getMaxValue(), buildings.getCurValue());
        int towers = amountBuilt(TID.TID_BUILDING_ANCIENT_DART_TOWER);

        select("Ancient Dart Tower");
        tap("ItemsDialog/Dialog/Content/Selected/UseButton");
        Assert.Contains(TextModel.findByNameAndReplaceLbs(TID.TID_ITEM_CANNOT_ITEM), messages(Color.red));
        Assert.Contains("Ancient Dart Tower", rows(ItemCards));
        Assert.Equal(towers, amountBuilt(TID.TID_BUILDING_ANCIENT_DART_TOWER));
        Assert.Single(received(CMD.UseItem));
    }

    [Fact]
    public void aNewPlayerWithAChestIsGuidedToTheInventory()
    {
        boot();
        // The CHEST_COLLECTED save starts at "0" and turns "1" once a player holding a chest opens
        // the inventory.
        Assert.Equal("0", SaveSys.getString("CHEST_COLLECTED", "0"));
        tap("InventoryButton");
        Assert.True(frames(() => SaveSys.getString("CHEST_COLLECTED", "0") == "1", 60));
    }

    [Fact]
    public void aNewPlayerWhoseFirstChestArrivesByCaravanIsGuidedToCollectItThenToTheInventory()
    {
        // Removes the first served item that has a "c" field, so no chest is held at boot and the
        // treasure caravan brings it.
        boot(servedWith(state => state["ii"]["i"].AsArray().Remove(state["ii"]["i"].AsArray().First(i => i["c"] != null))));
        Assert.DoesNotContain(inventory().getAllItems(), i => i.getModel().ContainsItem);

        CaravanManager caravans = player().getCaravanM();
        Caravan caravan = caravans.getCaravans().Single(c => c.isTreasureCaravan());
        Assert.True(frames(() => !caravan.isMoving(), 600));
        tap("InventoryButton");
        // The flag stays "0" while the chest is still on the caravan, and it changes only when the
        // inventory is opened after collecting.
        Assert.False(frames(() => SaveSys.getString("CHEST_COLLECTED", "0") == "1", 60));
        tap("ItemsDialog/Dialog/Header/CloseButton");

        // Tapping the caravan's Signal collects it, sends CollectCaravan with the caravan's ID and
        // adds the chest.
        tap(caravan.transform.Find("Signal").gameObject);
        Assert.Contains(inventory().getAllItems(), i => i.getModel().ContainsItem);
        Assert.Equal(new[] { caravan.getID().ToString() }, received(CMD.CollectCaravan));
        Assert.False(frames(() => SaveSys.getString("CHEST_COLLECTED", "0") == "1", 60));
        tap("InventoryButton");
        Assert.True(frames(() => SaveSys.getString("CHEST_COLLECTED", "0") == "1", 60));
    }

    [Fact]
    public void aChestGivesOnlyValidItemsOfItsCategoryAndLevels()
    {
        // Draws 200 items from each chest model. Each draw must be a valid item that is not a
        // chest, of the chest's category and within its level range.
        loadTables();
        ChestProb chestProb = new ChestProb();
        foreach (ChestModel chest in ChestModel.getAllExcelRows())
            for (int i = 0; i < 200; i++)
            {
                ItemModel item = chestProb.getBestItemModel(chest);
                Assert.True(item.Valid && !item.ContainsItem);
                Assert.Equal(chest.ItemCategory, item.ItemCategory);
                Assert.InRange(item.Level, chest.MinItemLevel, chest.MaxItemLevel);
            }
    }
}
