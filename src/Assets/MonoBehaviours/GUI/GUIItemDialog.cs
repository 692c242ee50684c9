/*
 * Lists the main player's inventory as pooled cards and shows details and actions for the selected
 * item. While open, it listens to the inventory's OnItemChange and rebuilds every card on each
 * change; hide stops listening and returns the cards to the pool. Using, opening or destroying
 * acts on the selected Item through the inventory and then clears or replaces the selection.
 * Destroy first asks through the shared confirmation dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GUIItemDialog : GUIElement
{
    private UIList _list;
    private GameObject _selectedPanel;
    private TextMeshProUGUI _selectedName;
    private TextMeshProUGUI _selectedDescription;
    private GameObject _useButton;
    private GameObject _openButton;

    private List<GUIItemItemNormal> _cards = new List<GUIItemItemNormal>();
    private Item _selected;

    protected override void Awake()
    {
        base.Awake();

        _list = transform.Find("Dialog/Content/Scroll/List").GetComponent<UIList>();
        _selectedPanel = transform.Find("Dialog/Content/Selected").gameObject;
        _selectedName = transform.Find("Dialog/Content/Selected/Name").GetComponent<TextMeshProUGUI>();
        _selectedDescription = transform.Find("Dialog/Content/Selected/Description").GetComponent<TextMeshProUGUI>();
        _useButton = transform.Find("Dialog/Content/Selected/UseButton").gameObject;
        _openButton = transform.Find("Dialog/Content/Selected/OpenButton").gameObject;

        _GUIManager.setItemDialog(this);
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        // Each show adds one handler and each hide removes one, so the two must stay paired.
        getInventory().OnItemChange += onItemChange;
        // Each opening starts with nothing selected, which hides the detail panel.
        select(null);
        updateCards();
    }

    public override void hide()
    {
        getInventory().OnItemChange -= onItemChange;
        freeCards();
        base.hide();
    }

    private ItemInventory getInventory()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
    }

    private void onItemChange(int index, Item item)
    {
        // The changed index and item are not used; the whole list is rebuilt.
        updateCards();
    }

    private void updateCards()
    {
        // Returns the old cards to the pool before building new ones, so cards are never
        // duplicated.
        freeCards();
        List<Item> items = getInventory().getAllItems();
        for (int i = 0; i < items.Count; i++)
        {
            GUIItemItemNormal card = PoolSystem.guiInventoryItemPrefabPool.newObject().GetComponent<GUIItemItemNormal>();
            card.name = items[i].getModel().Name;
            card.transform.SetParent(_list.transform);
            card.transform.localScale = Vector3.one;
            // The card keeps its index in getAllItems, and clickInItem looks the item up by that
            // index, so it only matches until the next rebuild.
            card.init(this, i);
            card.updateData(items[i].getModel());
            _cards.Add(card);
        }
        // Layout and size are recomputed once, after all cards have been added.
        _list.Reposition(true);
        _list.resize();
    }

    private void freeCards()
    {
        for (int i = 0; i < _cards.Count; i++)
        {
            PoolSystem.guiInventoryItemPrefabPool.free(_cards[i].gameObject);
        }
        _cards.Clear();
    }

    private void select(Item item)
    {
        _selected = item;
        // Null hides the panel and leaves the selection empty.
        _selectedPanel.SetActive(item != null);
        if (item == null)
        {
            return;
        }

        _selectedName.text = item.getName();
        _selectedDescription.text = item.getModel().getDescription();
        // An item that contains other items shows Open, and any other item shows Use, so exactly
        // one of the two buttons is visible.
        _openButton.SetActive(item.getModel().ContainsItem);
        _useButton.SetActive(!item.getModel().ContainsItem);
    }

    public void clickInItem(int index)
    {
        Item item = getInventory().getAllItems()[index];
        // Entries for which isItem is false clear the selection instead of showing details.
        select(item.isItem() ? item : null);
    }

    public void clickInUse()
    {
        // A failed use keeps the current selection and shows a red message.
        if (!getInventory().useItem(_selected))
        {
            Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_ITEM_CANNOT_ITEM), Color.red);
            return;
        }
        select(null);
    }

    public void clickInOpen()
    {
        // The selection moves to whatever openChest returns; null hides the panel.
        select(getInventory().openChest(_selected));
    }

    public void clickInDestroy()
    {
        GUIConfirmationDialogInfo popUpInfo = new GUIConfirmationDialogInfo();
        popUpInfo.oneButton = false;
        popUpInfo.headerText = TID.TID_DELETE_ITEM_HEADER;
        popUpInfo.mainText = TID.TID_DELETE_ITEM;
        // No cancel callback is set, so cancelling leaves the selection and the inventory as they
        // were.
        popUpInfo.acceptMethod = acceptDestroy;
        Singleton<BothGUIManager>.Instance.showConfirmationDialog(popUpInfo);
    }

    private void acceptDestroy()
    {
        // Destroys whatever is selected at the moment of confirmation.
        getInventory().destroyItem(_selected);
        select(null);
    }

    public void clickInActiveItems()
    {
        _GUIManager.showActiveItemDialog();
    }
}
