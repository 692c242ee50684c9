/*
 * Shows the main player's active items in a dialog, grouped by category, with a current/maximum
 * counter for each category. Awake builds one counter text and one scroll list per category and
 * registers the dialog with _GUIManager. On show, the dialog subscribes to the inventory's
 * OnItemChange, fills the lists with pooled elements and refreshes the counters. Destroying an
 * item goes through a confirmation dialog whose accept callback reads the item saved in _lastItem.
 * Hiding destroys the list children, and disabling removes the inventory listener.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System.Text;

public class GUIActiveItemDialog : GUIElement
{
    /// <summary>
    /// Counter label for each category, filled by initElements and written as "cur/max" by
    /// updateActiveCounters.
    /// </summary>
    public Dictionary<EItemCategory, TextMeshProUGUI>  _activeAmounts;
    /// <summary>
    /// Scroll list for each category; the item elements are spawned as children of its transform.
    /// </summary>
    public Dictionary<EItemCategory, UIList>           _listActiveElement;
    /// <summary>
    /// Item waiting for destroy confirmation; acceptDestroy takes no arguments, so it reads the
    /// item from here.
    /// </summary>
    private Item                                       _lastItem;
    private EItemCategory                              _lastCat;

    protected override void Awake()
    {
        base.Awake();
        
        _activeAmounts = new Dictionary<EItemCategory, TextMeshProUGUI>();
        _listActiveElement = new Dictionary<EItemCategory, UIList>();
        // The lookup tables must be filled before anything indexes them by category.
        initElements();
        _GUIManager.setActiveItemDialog(this);
        
    }

    /// <summary>
    /// Walks every category from UNITS up to, but not including, SIZE. Each one needs a child at
    /// both built paths, because GetComponent on a null Find result throws. For example, UNITS
    /// resolves to "Dialog/Content/TopPanel/units/amount".
    /// </summary>
    public void initElements()
    {
        StringBuilder sb = new StringBuilder();

        for (EItemCategory eItemCategory = EItemCategory.UNITS; eItemCategory != EItemCategory.SIZE; eItemCategory++)
        {
            sb.Append("Dialog/Content/TopPanel/").Append(eItemCategory.ToString().ToLower()).Append("/amount");
            _activeAmounts[eItemCategory] = transform.Find(sb.ToString()).GetComponent<TextMeshProUGUI>();

            // Setting Length to 0 empties the builder so the next path does not start with the
            // previous one.
            sb.Length = 0;
            sb.Append("Dialog/Content/BotPanel/").Append(eItemCategory.ToString().ToLower()).Append("/Category/Scroll/List");
            _listActiveElement[eItemCategory] = transform.Find(sb.ToString()).GetComponent<UIList>();
            sb.Length = 0;


        }
    }

    /// <summary>
    /// Assumes every category key returned by the inventory has a list in _listActiveElement; a
    /// missing key throws KeyNotFoundException.
    /// </summary>
    public void generateItemsList()
    {

        foreach (KeyValuePair<EItemCategory, ItemCategory> keyValuePair in Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getAllActiveItems())
        {
            List<Item> items = keyValuePair.Value.getActiveItems();
            for (int index = 0; index < items.Count; index++)
            {
                generateItemElement(items[index], _listActiveElement[keyValuePair.Key].transform);
            }
            // Layout is recomputed only once per category, after all of its elements are added.
            _listActiveElement[keyValuePair.Key].Reposition(false);
            _listActiveElement[keyValuePair.Key].resize();
        }
    }

    /// <summary>
    /// Takes an element from the shared pool rather than instantiating one, parents it under the
    /// list and binds it to the item and to this dialog.
    /// </summary>
    private GUIActiveItemElement generateItemElement(Item item, Transform parent)
    {

        GUIActiveItemElement activeItemElement = (PoolSystem.guiInventoryActiveItemPrefabPool.newObject()).GetComponent<GUIActiveItemElement>();
        activeItemElement.transform.SetParent(parent);

        // SetParent keeps the world scale by default, so the local scale is reset to keep the
        // element at its designed size inside the list.
        activeItemElement.transform.localScale = Vector3.one;
        activeItemElement.init(this);
        activeItemElement.updateData(item);
        return activeItemElement;
    }




    public void updateItemList()
    {

    }


    public void clickInBack()
    {
        hide();
    }

    /// <summary>
    /// Opens a two-button confirmation; the deletion only happens when the player accepts and
    /// acceptDestroy runs.
    /// </summary>
    public void clickInDestroyItem(Item item)
    {
        _lastItem = item;
        GUIConfirmationDialogInfo popUpInfo = new GUIConfirmationDialogInfo();
        popUpInfo.oneButton = false;
        popUpInfo.headerText = TID.TID_DELETE_ITEM_HEADER;
        popUpInfo.mainText = TID.TID_DELETE_ITEM;
        popUpInfo.acceptMethod = acceptDestroy;
        Singleton<BothGUIManager>.Instance.showConfirmationDialog(popUpInfo);
    }

    public void addListeners()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange += onItemChange;
    }

    /// <summary>
    /// Skips the unsubscribe when there is no main player, which can be the case while the scene is
    /// being torn down.
    /// </summary>
    public void removeListeners()
    {
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange -= onItemChange;
    }

    /// <summary>
    /// Removes the item from the inventory first, then finds its category from the model's category
    /// string and refreshes only that list.
    /// </summary>
    private void acceptDestroy()
    {
        Debug.Log("acept to destory " + _lastItem.getName());
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().destroyItem(_lastItem);
        
        EItemCategory eItemCategory = ItemInventory.EItemCategoryFromString(_lastItem.getModel().ItemCategory);
        refreshListCat(eItemCategory);
    }

    /// <summary>
    /// Searches the category list for the element bound to _lastItem and removes it, then redoes
    /// the layout and the counters.
    /// </summary>
    private void refreshListCat( EItemCategory itemCat)
    {
        _lastCat = itemCat;
        GUIActiveItemElement element = null;
        foreach (Transform childTransform in _listActiveElement[itemCat].transform)
        {
            element = childTransform.GetComponent<GUIActiveItemElement>();
            if (element.getItem() == _lastItem)
            {
                break;
            }   
            // Reset on each mismatch so that, after the loop, element is non-null only when a
            // match caused the break.
            element = null;
        }
        if (element != null)
        {
            // Unity's Destroy is deferred to the end of the frame, so the element is unparented
            // first to keep Reposition and resize from counting it.
            element.transform.SetParent(null);
            Destroy(element.gameObject);
        }
        
        _listActiveElement[_lastCat].Reposition(false);
        _listActiveElement[_lastCat].resize();
        updateActiveCounters();
    }

    /// <summary>
    /// The changed index and item are ignored; any change only triggers a full recount.
    /// </summary>
    private void onItemChange(int index, Item item)
    {
        updateActiveCounters();
    }

    /// <summary>
    /// Destroys every child of every category list, leaving them empty for the next
    /// generateItemsList.
    /// </summary>
    private void clearList()
    {
        for (EItemCategory eItemCategory = EItemCategory.UNITS; eItemCategory != EItemCategory.SIZE; eItemCategory++)
        {
            foreach (Transform childTransform in _listActiveElement[eItemCategory].transform)
            {
                Destroy(childTransform.gameObject);
            }
                        
        }
    }

    private void updateActiveCounters()
    {
        // The inventory recalculates its active values first, so the reads below are up to date.
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().updateActiveValues();
        int curActive = 0;
        int maxActive = 0;
        for (EItemCategory eItemCategory = EItemCategory.UNITS; eItemCategory != EItemCategory.SIZE; eItemCategory++)
        {
            curActive = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getCurActiveItem(eItemCategory);
            maxActive = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getMaxActiveItem(eItemCategory);
            // For example, 3 current and 5 maximum show as "3/5".
            _activeAmounts[eItemCategory].text = curActive + "/" + maxActive;
        }
    }

    /// <summary>
    /// Listeners are attached and the lists are built before the base class makes the dialog
    /// visible.
    /// </summary>
    public override void show( bool addToPopUpOpen = true)
    {
        addListeners();
        generateItemsList();
     
        updateActiveCounters();

        base.show();
    }

    /// <summary>
    /// The lists are emptied on each hide, so every show rebuilds them from the inventory.
    /// </summary>
    public override void hide()
    {
        clearList();

        base.hide();
    }

    /// <summary>
    /// Also tells the manager the dialog is hidden and drops the inventory subscription whenever
    /// the object is disabled.
    /// </summary>
    void OnDisable()
    {
        _GUIManager.hideDialog();
        removeListeners();
    }

    void OnDestroy()
    {
        removeListeners();
    }

    public void clickInInfo(ItemModel itemModel)
    {
        ICommonModel iCommonModel = itemModel.getModelItemSpawn();
        _GUIManager.openDialog("GUIInfoDataDialog", iCommonModel);
    }


}
