/*
 * Builds and runs the in-game shop: it groups buyable buildings, traps, shields, gem-priced
 * resources and real-money gem packs into named categories, and routes a tap on an item to
 * placement, a gem-spending confirmation or a store purchase. Awake fills the building and shield
 * categories, while the Treasure category (resources plus billing products) is loaded lazily on
 * the first category click that finds nothing to show. Before the panel opens, show counts how
 * many more buildings each category still allows and pushes those counts to the category badges
 * and the shop button. The resource and shield flows keep the chosen item and its gem price in
 * fields, so the confirmation callbacks fired later read the state that the click stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PelriTor.IAP;
using Game = GarnoVik.Game;

public class GUIShop : GUIElement 
{
	/// <summary>
	/// Maps a category name string to a List&lt;IShopElementData&gt;; entries are added with
	/// Hashtable.Add, which throws if the key already exists.
	/// </summary>
	private Hashtable _shopItemsPerCategory;
	private Requirements _requirements;
	private BuildingManager _buildingManager;
	
	private GUIShopDialog _shopDialog;

	private Sprite[] _resourceSprite;
	private GUIShopButton _guiShopButton;

    public TID _tidClicked;
	public int _gemsToBuild;
    public bool _canBuildAll;
    public HashSet<TID> _buildingsCanBuild;

    /// <summary>
    /// Category name to the summed count of buildings still allowed, rebuilt on each
    /// updateNumberBuildingNotBuilt; Treasure and Shield never appear here.
    /// </summary>
    private Hashtable _amountNotBuiltPerCategory = new Hashtable();
	private string _treasureCategory = "Treasure";
    private string _shieldCategory = "Shield";

    private ShopResourceData _shopResourceData;
    /// <summary>
    /// Gem price shared by the resource and shield confirmation flows; whichever click ran last
    /// sets the value the accept callback spends.
    /// </summary>
    private int _resourceGems;
    /// <summary>
    /// Shield model from the last clickInShield, read by acceptButtonShieldSpendingGems for its
    /// duration and TID.
    /// </summary>
    private ICommonModel _lastCommonModel;

    public IAPHandler _iapHandler;

	override protected void Awake()
	{
		base.Awake();

		_shopDialog = transform.parent.Find("GUIShopDialog").GetComponent<GUIShopDialog>();

		_requirements = Singleton<Requirements>.Instance;
		_buildingManager = Singleton<BuildingManager>.Instance;

		GameObject shopButtonObject = GameObject.Find("ShopButton");
		if (shopButtonObject != null)
		{
			_guiShopButton = shopButtonObject.GetComponent<GUIShopButton>();
		}		
		// loadBuildingsCategories creates the table, so it must run before loadShieldCategory,
		// which adds to it.
		loadBuildingsCategories();
        loadShieldCategory();

		_GUIManager.setGUIShop(this);
		loadSpritesResources();

        _canBuildAll = true;
        _buildingsCanBuild = new HashSet<TID>();

		vg_IAPManagers.instance.Init();
	}

	private void debug()
	{
		vg_IAPManagers.instance.InitializePurchasing(true);
	}

	/// <summary>
	/// Fills slots in enum order: count is 0 at GEMS and rises by one per resource until POBLATION,
	/// which is excluded; getResourceSprite reads slots by the enum's integer value.
	/// </summary>
	private void loadSpritesResources()
	{
		_resourceSprite = new Sprite[7];
		int count = 0;
		for (EResource resource = EResource.GEMS; resource != EResource.POBLATION; ++resource)
		{
			_resourceSprite[count++] = ResourceModel.getResourceIcon(resource);
		}
	}

	/// <summary>
	/// Rebuilds the category table from the first-level building and trap rows, keeping only items
	/// flagged AvailableInShop.
	/// </summary>
	public void loadBuildingsCategories()
	{
		_shopItemsPerCategory = new Hashtable();

        IList<BuildingModel> allRows = BuildingModel.getAllExcelRowsFirstLevel();
		for (int i = 0 ; i < allRows.Count; i++)
		{
			BuildingModel buildingModel = allRows[i];
			//ignore the ones that are not available for selling whatsoever
			if (!buildingModel.AvailableInShop)
			{
				continue;
			}

			string buildingCategory = buildingModel.BuildingClass;

			// Walls are listed under Defense, mana storage under Army and the defense army
			// building under Defense, overriding their own class.
			if (buildingCategory.CompareTo("Wall")==0) {
				buildingCategory="Defense";
			}

			if (buildingModel.TID==TID.TID_BUILDING_MANA_STORAGE) {
				buildingCategory="Army";
			}
			if (buildingModel.TID==TID.TID_BUILDING_DEFENSE_ARMY) {
				buildingCategory="Defense";
			}
			// Any other class is dropped from the shop, so only Defense, Army and Resource come
			// out of this loop.
			if (buildingCategory != "Defense" && buildingCategory != "Army" && buildingCategory != "Resource")
			{
				continue;
			}

			// The first item of a category creates its list; later items append to the same list.
			if (!_shopItemsPerCategory.ContainsKey(buildingCategory))
			{
				List<IShopElementData> datas = new List<IShopElementData>();
				datas.Add(new ShopBuildingData(buildingModel));
				_shopItemsPerCategory.Add(buildingCategory, datas);
			}
			else
			{
				List<IShopElementData> datas = (List<IShopElementData>)_shopItemsPerCategory[buildingCategory];
				datas.Add(new ShopBuildingData(buildingModel));
			}			
		}

        IList<TrapModel> allTrapRows = TrapModel.getAllExcelRowsFirstLevel();
        for (int i = 0; i < allTrapRows.Count; i++)
        {
            //ignore the ones that are not available for selling whatsoever
            if (!allTrapRows[i].AvailableInShop)
            {
                continue;
            }

            // Every shop-available trap goes to Defense, whatever category the buildings produced.
            if (!_shopItemsPerCategory.ContainsKey("Defense"))
            {
                List<IShopElementData> datas = new List<IShopElementData>();
                datas.Add(new ShopBuildingData(allTrapRows[i]));
                _shopItemsPerCategory.Add("Defense", datas);
            }
            else
            {
                List<IShopElementData> datas = (List<IShopElementData>)_shopItemsPerCategory["Defense"];
                datas.Add(new ShopBuildingData(allTrapRows[i]));
            }
        }
    }

	/// <summary>
	/// Adds the gem-priced resource offers as the Treasure category; Add throws if Treasure already
	/// exists, which clickInShopButton avoids by checking the key first.
	/// </summary>
	public void loadResourceCategory()
	{
		List<IShopElementData> datas = new List<IShopElementData>();
		IList<ResourceShopModel> resourceModels = ResourceShopModel.getAllExcelRows();
		foreach (ResourceShopModel shopModel in resourceModels)
		{
			datas.Add(new ShopResourceData(shopModel));
		}

		_shopItemsPerCategory.Add(_treasureCategory, datas);
	}

    /// <summary>
    /// Appends real-money products to Treasure, creating it if absent; each row is paired with the
    /// store product whose ID is the row's Name.
    /// </summary>
    public void loadBillingCategory()
    {
        List<IShopElementData> datas = new List<IShopElementData>();
        IList<BillingShopModel> billings = BillingShopModel.getAllExcelRows();
        foreach (BillingShopModel shopModel in billings)
        {
            datas.Add(new ShopBillingProductData(shopModel, _iapHandler.getProductByID(shopModel.Name)));
        }

        if (_shopItemsPerCategory.ContainsKey(_treasureCategory))
        {
            List<IShopElementData> treasure = (List<IShopElementData>)_shopItemsPerCategory[_treasureCategory];
            treasure.AddRange(datas);
        }
        else
        {
            _shopItemsPerCategory.Add(_treasureCategory, datas);
        }
    }

    /// <summary>
    /// Only shields marked ShowInShop are listed; the Shield key is added even when the list is
    /// empty.
    /// </summary>
    public void loadShieldCategory()
    {
        List<IShopElementData> datas = new List<IShopElementData>();
        IList<ShieldModel> shields = ShieldModel.getAllExcelRows();
        foreach (ShieldModel shopModel in shields)
        {
            if (shopModel.ShowInShop)
            {
                datas.Add(new ShopShieldData(shopModel));
            }
        }
        _shopItemsPerCategory.Add(_shieldCategory, datas);
    }

    /// <summary>
    /// For each building category, sums max allowed minus built per item; for example max 3 with 1
    /// built adds 2. A positive total shows the badge and number, otherwise both are hidden.
    /// </summary>
    public void updateNumberBuildingNotBuilt()
	{
		_amountNotBuiltPerCategory = new Hashtable();

        foreach (DictionaryEntry catAndBuildings in _shopItemsPerCategory)
        {
            // Treasure and Shield hold purchases with no build limit, so they get no badge.
            if (((string)catAndBuildings.Key).CompareTo(_treasureCategory) == 0 || ((string)catAndBuildings.Key).CompareTo(_shieldCategory) == 0)
            {
                continue;
            }

        	int numberNotBuiltTotal = 0;
        	List<IShopElementData> datas = (List<IShopElementData>)catAndBuildings.Value;

            for (int i = 0; i < datas.Count; ++i)
            {
                int notBuilt = getCurrentAmount(datas[i].getTID());
            	int maxAmount = getMaxAmount(datas[i].getCommonModel());
            	numberNotBuiltTotal += maxAmount - notBuilt;
            }

        	_amountNotBuiltPerCategory.Add(catAndBuildings.Key, numberNotBuiltTotal);

        	// Badge objects are located by path, so each category key must match a child named
        	// "<key>Category" under Dialog/Categories.
        	GameObject notificationBadgeGO = transform.Find("Dialog/Categories/" + catAndBuildings.Key + "Category/NotificationBadge").gameObject;
        	TextMeshProUGUI notificationText = transform.Find("Dialog/Categories/" + catAndBuildings.Key + "Category/NotificationNumber").GetComponent<TextMeshProUGUI>();

            if (numberNotBuiltTotal > 0)
            {
                notificationBadgeGO.SetActive(true);
                notificationText.gameObject.SetActive(true);
                notificationText.text = numberNotBuiltTotal.ToString();
            }
            else
            {
                notificationBadgeGO.SetActive(false);
                notificationText.gameObject.SetActive(false);
            }

        }

		// Runs after the per-category totals are rebuilt so the shop button shows the fresh sum.
		updateShopButton();

	}

	public void updateShopButton()
	{
		if (_guiShopButton != null)
		{
			// Adds the totals of every category from the last updateNumberBuildingNotBuilt; the
			// button is skipped when no ShopButton object was found in Awake.
			int numBuildingsNotBuilt = 0;
			{
				foreach (DictionaryEntry idAmount in _amountNotBuiltPerCategory)
				{
					numBuildingsNotBuilt += (int) idAmount.Value;
				}
			}
			_guiShopButton.updateData(numBuildingsNotBuilt);
		}
	}

	public override void show(bool addToPopUpOpen=true)
	{
		// Counts are refreshed on every open because buildings may have been built since the last
		// one.
		updateNumberBuildingNotBuilt();
		base.show(true);
	}

	public void hideAll()
	{
		_shopDialog.hide();
		hide();
	}

	public override void hide()
	{
		Singleton<GUIManager>.Instance.hideShop();
		base.hide();
	}

	public void clickInShopButton(GameObject button)
	{
		// Button names follow "<category>Category", so "DefenseCategory" becomes "Defense".
		string category = button.name.Replace("Category", string.Empty);
		clickInShopButton(category);
	}

	public void clickInShopButton(string category)
	{	
		string categoryButton = category;
			
		// The Hashtable indexer returns null for a missing key, so an unknown or not-yet-loaded
		// category yields null instead of throwing.
		List<IShopElementData> datas = _shopItemsPerCategory[categoryButton] as List<IShopElementData>;
		// Treasure is loaded on demand only when the clicked category has no items and Treasure
		// was never built, then the lookup is repeated.
		if ((datas == null || datas.Count <= 0) && !_shopItemsPerCategory.ContainsKey(_treasureCategory))
		{
			loadResourceCategory();
			loadBillingCategory();
			datas = (List<IShopElementData>) _shopItemsPerCategory[categoryButton];
		}

		_shopDialog.updateData(datas, categoryButton);
		_shopDialog.show();
		// Hides only this category panel; the item dialog stays open.
		hide();
	}

	public void clickInShopElement(GUIShopElement elemnt, IShopElementData shopElement, bool block)
	{
        // When building is restricted, only TIDs registered through modifyBuildingCanBuild pass;
        // any other tap is ignored.
        if (!_canBuildAll && !_buildingsCanBuild.Contains(shopElement.getTID()))
        {
            return;
        }

		// Dispatches on the concrete element type; an element of any other type does nothing.
		if (elemnt is GUIShopBuildingElement)
		{
			clickInBuilding(shopElement.getCommonModel(), block);
		}
		else if (elemnt is GUIShopResourceElement)
		{
			clickInResource(shopElement.getCommonModel());
		}
		else if (elemnt is GUIShopShieldElement)
		{
			clickInShield(shopElement.getCommonModel());
		}
        else if (elemnt is GUIShopBillingElement)
        {
            clickInBilling(shopElement);
        }
	}

	/// <summary>
	/// An unblocked tap closes the shop and starts placing the building; a blocked tap only
	/// explains the reason in red text.
	/// </summary>
	private void clickInBuilding(ICommonModel commonModel, bool block)
	{
		if (!block)
		{
			hideAll();
			Singleton<GUIManager>.Instance.createBuilding(commonModel);
		}
		else
		{
			if (!_requirements.haveEnoughBuildingLevel(commonModel, TID.TID_BUILDING_TOWN_HALL))
			{
                int level = commonModel.getTHLevel();
                KeyValuePair<string, string> level_ = new KeyValuePair<string,string>("<level>", level.ToString());
				string message = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_UNLOCK, level_);
				Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
			}
			else
			{
				
				// A result of 0 is treated as the maximum count already built at any town hall
				// level; otherwise the message names the level that unlocks more.
				int levelTH = _requirements.getNextTownHallLevelforBuildMore(commonModel);
				if (levelTH == 0)
				{
					string message = TextModel.findByNameAndReplaceLbs(TID.TID_YOU_HAVE_MAXIMUM_NUMBER_BUILDING);
					Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
				}
				else
				{
					KeyValuePair<string, string> level = new KeyValuePair<string,string>("<level>", levelTH.ToString());
					string message = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_BUILD_MORE, level);
					Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
				}
			}
		}
	}


	/// <summary>
	/// Uses the level-1 offer row for the tapped TID, and stores it plus its gem price so the
	/// dialog's accept and amount callbacks read the same values later.
	/// </summary>
	public void clickInResource(ICommonModel commonModel)
	{
		ResourceShopModel shopResource = ResourceShopModel.getByTID(commonModel.getTID(), 1);
		_shopResourceData = new ShopResourceData(shopResource);
		_resourceGems = GlobalsModel.getGemsForResource(_shopResourceData.getReward());

        GUIConfirmationDialogInfo purchaseInfo = new GUIConfirmationDialogInfo();
		purchaseInfo.headerText =  TID.TID_TEXT_CONFIRMATION_BUY_RESOURCE_HEADER;
		KeyValuePair<string, string> res = new KeyValuePair<string,string>("<resource>", _shopResourceData.getResourceReward().ToString());
		purchaseInfo.headerParameters.Add(res);
		purchaseInfo.mainText =  TID.TID_TEXT_CONFIRMATION_BUY_RESOURCE;
		KeyValuePair<string, string> quantity = new KeyValuePair<string,string>("<count>", _shopResourceData.getReward().ToString());
		KeyValuePair<string, string> resourceToBy = new KeyValuePair<string,string>("<resource>", _shopResourceData.getResourceReward().ToString());
		purchaseInfo.mainTextParameters.Add(quantity);
		purchaseInfo.mainTextParameters.Add(resourceToBy);
		purchaseInfo.oneButton = true;
		purchaseInfo.acceptMethod = acceptButtonResourceSpendingGems;
        purchaseInfo.buttonAmountMethod = getGemsRewardResource;
		Singleton<BothGUIManager>.Instance.showConfirmationDialog(purchaseInfo);
	}

	private int getGemsRewardResource()
	{
		return _resourceGems;
	}

	private void acceptButtonResourceSpendingGems()
	{
		// spendGems returns false when the payment does not go through; in that case nothing is
		// granted and the shop stays open.
		if (Singleton<GUIManager>.Instance.spendGems(_resourceGems))
		{
			KeyValuePair<string,string> parameter = new KeyValuePair<string, string>("<current>", _shopResourceData.getReward().ToString());
			KeyValuePair<string,string> parameter2 = new KeyValuePair<string, string>("<resource>", _shopResourceData.getResourceReward().ToString());
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_ADD_RESOURCE, parameter, parameter2);
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.white);
			int currentValue = _shopResourceData.getReward();
			ResourceManager resourceM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            // The resource is credited locally first, then the server is told the resource TID as
            // an integer and the amount.
            resourceM.modifyCurrentValue(_shopResourceData.getResourceReward(), currentValue);
            TID tidResource = ResourceManager.EResourceToTID(_shopResourceData.getResourceReward());
            Game.Client.sendCmd(Game.CMD.BuyResources, this, new string[] { ((int)tidResource).ToString(), currentValue.ToString() });
			hideAll();
		}
	}

	public void clickInShield(ICommonModel commonModel)
	{
		GUIConfirmationDialogInfo confirmationDialogInfo = new GUIConfirmationDialogInfo();
		confirmationDialogInfo.headerText =  TID.TID_BUY_SHIELD_TEXT_HEADER;
		confirmationDialogInfo.mainText =  TID.TID_BUY_SHIELD_TEXT;
		KeyValuePair<string, string> gems = new KeyValuePair<string,string>("<current>", commonModel.getCost().ToString());
		confirmationDialogInfo.mainTextParameters.Add(gems);
		confirmationDialogInfo.oneButton = true;
		confirmationDialogInfo.acceptMethod = acceptButtonShieldSpendingGems;
		// The dialog reads the price through the model's own getCost, while the accept callback
		// spends the copy stored in _resourceGems.
		confirmationDialogInfo.buttonAmountMethod = commonModel.getCost;
		Singleton<BothGUIManager>.Instance.showConfirmationDialog(confirmationDialogInfo);
        // Stored after the dialog is shown; the accept callback only runs on a later user tap, by
        // which time both fields are set.
        _resourceGems = commonModel.getCost();
        _lastCommonModel = commonModel;
	}

	public void acceptButtonShieldSpendingGems()
	{
        if (Singleton<GUIManager>.Instance.spendGems(_resourceGems))
        {
            // The stored shield value is an end time, which remainingTimeSec turns into seconds
            // left.
            double timeShieldBuyedSec = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT();
            double timeShieldLeftSec = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(timeShieldBuyedSec);
            timeShieldLeftSec = timeShieldLeftSec < 0d ? 0d : timeShieldLeftSec;
            // Time left is clamped at zero and the new duration is stacked on top: with now T,
            // 3600 s left and a 86400 s shield the end becomes T+90000; an expired shield gives
            // T+86400.
            double newTimeBuyed = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + timeShieldLeftSec + _lastCommonModel.getDuration();
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setShieldCT(newTimeBuyed);

            //Sending message to server with shield time
            Point mapCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
            // Sends the player ID, map cell and new shield end time as a JSON node update,
            // separately from the BuyShield command below.
            SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse("{}").AsObject;
            node["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
            node["m"]["x"] = mapCell.x.ToString();
            node["m"]["y"] = mapCell.y.ToString();
            node["n"]["sct"] = newTimeBuyed.ToString();
            Game.Client.emitCmd(Game.CMD.NodeUpdate, node.ToString());
                        
            string durationString = TimeUtils.getTimeString(_lastCommonModel.getDuration(), false, 1);
            KeyValuePair<string, string> parameter = new KeyValuePair<string, string>("<current>", durationString);
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_ADD_SHIELD, parameter);
            Singleton<BothGUIManager>.Instance.showMessage(message, Color.white);
            Game.Client.sendCmd(Game.CMD.BuyShield, _lastCommonModel.getTID().ToStringAsInt());
            hideAll();
        }
	}

    public void clickInBilling(IShopElementData shopElement)
    {
        // The flag is raised before the store purchase starts and lowered in purchaseFinish on
        // both success and failure.
        Game.Client.setWaitForReloalIfPauseLimitExceed(true);
        
        // The level-1 billing row supplies the store product key through its Name.
        BillingShopModel shopModel = BillingShopModel.getByTID(shopElement.getTID(), 1);
        string key = shopModel.Name;
        vg_IAPManagers.GetInstance().BuyProduct(key);
    }

    /// <summary>
    /// Completion handler for a store purchase: on success the row matching the product ID gives
    /// the gem count, which is added locally and reported to the server.
    /// </summary>
    public void purchaseFinish(bool sucessful, vg_IAPManagers.IAPProduct product)
    {
        if (sucessful)
        {
            BillingShopModel shopModel = BillingShopModel.FindByName(product.productID, 1);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GEMS, shopModel.Diamonds);
            // Sends the purchased gem count as the third value, after two "0" arguments.
            Game.Client.sendCmd(Game.CMD.AddResource, "0", "0", shopModel.Diamonds.ToString());
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_PURCHASE_SUCCESSFUL);
            Singleton<BothGUIManager>.Instance.showMessage(message, Color.white);
            hideAll();
        }
        else
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_PURCHASE_ERROR);
            Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
        }

        Game.Client.setWaitForReloalIfPauseLimitExceed(false);
    }

	public bool checkResource(EResource resource, int amount)
	{
		return _requirements.haveEnoughResource(resource, amount);
	}

	public bool checkAmount(ICommonModel commonModel)
	{
		return _requirements.haveEnoughBuildingAmount(commonModel);
	}

	public bool checkLevel(ICommonModel commonModel)
	{
		return _requirements.haveEnoughBuildingLevel(commonModel, TID.TID_BUILDING_TOWN_HALL);
	}

	public int getCurrentAmount(TID tid)
	{
		return _buildingManager.getAmountBuilt(tid);
	}
	public int getMaxAmount(ICommonModel commonModel)
	{
		return _requirements.getMaxAmountOfBuilding(commonModel);
	}

	public Sprite getResourceSprite(EResource resource)
	{
		// Indexes by the enum's integer value into the array filled by loadSpritesResources.
		return _resourceSprite[(int)resource];
	}

    public int getGemsToBuild()
    {
        return _gemsToBuild;
    }

    public void canBuildAll(bool canBuild)
    {
        _canBuildAll = canBuild;
    }

    /// <summary>
    /// Adds or removes one TID in the set that clickInShopElement checks while _canBuildAll is
    /// false; repeated calls with the same value leave the set unchanged.
    /// </summary>
    public void modifyBuildingCanBuild(bool canBuild, TID tidBuilding)
    {
        if (canBuild)
        {
            if (!_buildingsCanBuild.Contains(tidBuilding))
            {
                _buildingsCanBuild.Add(tidBuilding);
            }
        }
        else
        {
            if (_buildingsCanBuild.Contains(tidBuilding))
            {
                _buildingsCanBuild.Remove(tidBuilding);
            }
        }
    }
}
