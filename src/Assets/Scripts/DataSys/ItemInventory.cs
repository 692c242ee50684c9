/*
 * Manages a list of inventory slots and, per category, the set of items in use. Slots below
 * _indexStartLocked are usable and hold items or empty placeholders; the rest hold lock
 * placeholders. Every slot write goes through setSlot, which raises OnItemChange with the slot
 * index, while changes to the in-use sets raise it with index -1. useItem checks category
 * capacity, empties and compacts the item's slot, then moves the item into its active category.
 * onGameClose unregisters the active items' time planners and empties every category.
 */
using System;
using System.Collections.Generic;
using GarnoVik.Game;

public class ItemInventory {
	public delegate void ItemChange(int index, Item item);

	// index -1: an item started or stopped being in use
	public event ItemChange OnItemChange;

	private List<Item> _items;
	/// <summary>
	/// One ItemCategory per enum value from UNITS up to SIZE, created in the constructor so lookups
	/// for those values find an entry.
	/// </summary>
	private Dictionary<EItemCategory, ItemCategory> _activeItems;
	private int _indexStartLocked;
	private ItemFactory _itemFactory;

	public ItemInventory() {
		_items = new List<Item>();
		_activeItems = new Dictionary<EItemCategory, ItemCategory>();
		// Relies on the categories being consecutive enum values ending at the SIZE sentinel.
		for (EItemCategory eItemCategory = EItemCategory.UNITS; eItemCategory != EItemCategory.SIZE; eItemCategory++) {
			_activeItems[eItemCategory] = new ItemCategory();
		}
		_itemFactory = new ItemFactory();
		setIndexStartLocked(BaseModel<GlobalsModel>.FindByName(GlobalsModel.ITEM_INITIAL_STORAGE).NumberValue);
	}

	public static EItemCategory EItemCategoryFromString(string category) {
		// The name is upper-cased before parsing, so "units" gives UNITS; an unknown name makes
		// Enum.Parse throw.
		return (EItemCategory)Enum.Parse(typeof(EItemCategory), category.ToUpper());
	}

	#region slots
	/// <summary>
	/// Grows the list to ITEM_MAX_STORAGE and rewrites only placeholders. Below the boundary, null
	/// or lock slots become empty; at or above it, null or empty slots become locks; slots holding
	/// real items stay as they are. For example, raising the boundary from 4 to 6 turns the lock
	/// slots at 4 and 5 into empty slots.
	/// </summary>
	public void setIndexStartLocked(int indexStartLocked) {
		_indexStartLocked = indexStartLocked;
		int maxStorage = BaseModel<GlobalsModel>.FindByName(GlobalsModel.ITEM_MAX_STORAGE).NumberValue;
		for (int i = 0; i < maxStorage; i++) {
			// The list grows one slot at a time as the loop reaches its end, so later calls add
			// nothing.
			if (i == _items.Count) {
				_items.Add(null);
			}
			Item slot = _items[i];
			if (i < _indexStartLocked && (slot == null || slot.isLock())) {
				setSlot(i, createSlot(TID.TID_ITEM_EMPTY));
			} else if (i >= _indexStartLocked && (slot == null || slot.isEmpty())) {
				setSlot(i, createSlot(TID.TID_ITEM_LOCK));
			}
		}
	}

	public int getIndexStartLocked() {
		return _indexStartLocked;
	}

	public List<Item> getAllItems() {
		return new List<Item>(_items);
	}

	public bool isFull() {
		return getFirstEmptyIndex() == -1;
	}

	public void addNewItemToList(Item item, bool makeSort) {
		// Callers must check isFull first, because on a full inventory the index is -1, which the
		// list indexer rejects.
		setSlot(getFirstEmptyIndex(), item);
		if (makeSort) {
			sortItems();
		}
	}

	public void setItemAtPos(int pos, Item item) {
		setSlot(pos, item);
	}

	private int getFirstEmptyIndex() {
		for (int i = 0; i < _indexStartLocked && i < _items.Count; i++) {
			if (_items[i].isEmpty()) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Stable partition of the usable slots: real items first, in their old order, then the rest.
	/// For example, [A, empty, B, empty] becomes [A, B, empty, empty]. Only slots whose entry
	/// changed are rewritten, so only slots 1 and 2 raise events here. Locked slots are not
	/// touched.
	/// </summary>
	private void sortItems() {
		List<Item> sorted = new List<Item>(_indexStartLocked);
		for (int i = 0; i < _indexStartLocked; i++) {
			if (_items[i].isItem()) {
				sorted.Add(_items[i]);
			}
		}
		for (int i = 0; i < _indexStartLocked; i++) {
			if (!_items[i].isItem()) {
				sorted.Add(_items[i]);
			}
		}
		for (int i = 0; i < sorted.Count; i++) {
			if (_items[i] != sorted[i]) {
				setSlot(i, sorted[i]);
			}
		}
	}

	private void setSlot(int index, Item item) {
		_items[index] = item;
		notifyItemChange(index, item);
	}

	private Item createSlot(TID tid) {
		return _itemFactory.createNewItem(-1, 0, tid);
	}
	#endregion

	#region use
	/// <summary>
	/// Capacities are refreshed from the player level before the check. For example, current 3,
	/// cost 2 and max 4 gives 5 &gt; 4, so the method returns false and nothing changes. A failed
	/// use also leaves the slot intact.
	/// </summary>
	public bool useItem(Item item) {
		EItemCategory eItemCategory = EItemCategoryFromString(item.getCategory());
		updateActiveValues();
		if (getCurActiveItem(eItemCategory) + item.getBehavior().getCategoryCost() > getMaxActiveItem(eItemCategory)) {
			return false;
		}
		if (!item.getBehavior().use()) {
			return false;
		}
		setSlot(_items.IndexOf(item), createSlot(TID.TID_ITEM_EMPTY));
		sortItems();
		addItemToActive(item);
		return true;
	}

	/// <summary>
	/// When the chest has no preset contents, ChestProb picks the best model for the chest's TID
	/// and level. The command then carries that TID and level after the chest ID. The new item is
	/// created at the chest's slot index.
	/// </summary>
	public Item openChest(Item chest) {
		ItemModel containsModel = chest.getContainsItemModel();
		string[] args = { chest.getID().ToString() };
		if (containsModel == null) {
			ChestProb chestProb = new ChestProb();
			containsModel = chestProb.getBestItemModel(BaseModel<ChestModel>.getByTID(chest.getChestTID(), chest.getlevel()));
			args = new string[] { args[0], ((int)containsModel.TID).ToString(), containsModel.Level.ToString() };
		}
		Item item = Singleton<BattleMap>.Instance.createItemAtPosition(chest.getID(), _items.IndexOf(chest), containsModel.TID, containsModel.Level);
		Client.sendCmd(CMD.OpenItem, item, args);
		return item;
	}

	public void destroyItem(Item item) {
		// An item in use already gave up its slot in useItem, so only its behavior and active
		// entry are removed; other items free their slot and the slots are compacted.
		if (item.isInUse()) {
			item.getBehavior().stop();
			removeItemFromActive(item);
		} else {
			setSlot(_items.IndexOf(item), createSlot(TID.TID_ITEM_EMPTY));
			sortItems();
		}
	}
	#endregion

	#region active items
	public void addItemToActive(Item item) {
		// Marked as in use before the -1 notification, so listeners see the new state.
		item.setUsing(true);
		_activeItems[EItemCategoryFromString(item.getCategory())].addItem(item);
		notifyItemChange(-1, item);
	}

	public void removeItemFromActive(Item item) {
		// State and notification change only when the item was actually active.
		if (_activeItems[EItemCategoryFromString(item.getCategory())].removeItem(item)) {
			item.setUsing(false);
			notifyItemChange(-1, item);
		}
	}

	public Dictionary<EItemCategory, ItemCategory> getAllActiveItems() {
		return _activeItems;
	}

	public void updateActiveValues() {
		int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
		// The level row is found by its Name matching the level as text, so level 5 looks up Name
		// "5". Only these three categories get a new max.
		PowerLevelExperienceModel levelModel = BaseModel<PowerLevelExperienceModel>.findByProperty("Name", playerLevel.ToString());
		_activeItems[EItemCategory.UNITS].updateValues(levelModel.AttackItemCapacity);
		_activeItems[EItemCategory.BUILDINGS].updateValues(levelModel.DefenseItemCapacity);
		_activeItems[EItemCategory.BUFF].updateValues(levelModel.BuffItemCapacity);
	}

	public int getCurActiveItem(EItemCategory eItemCategory) {
		return _activeItems[eItemCategory].getCurValue();
	}

	public int getMaxActiveItem(EItemCategory eItemCategory) {
		return _activeItems[eItemCategory].getMaxValue();
	}
	#endregion

	private void notifyItemChange(int index, Item item) {
		// Skips raising the event when nothing is subscribed.
		if (OnItemChange != null) {
			OnItemChange(index, item);
		}
	}

	public void onGameClose() {
		foreach (KeyValuePair<EItemCategory, ItemCategory> kv in _activeItems) {
			List<Item> items = kv.Value.getActiveItems();
			for (int i = 0; i < items.Count; i++) {
				TimePlanner timePlanner = items[i].getBehavior().getTimePlanner();
				if (timePlanner != null) {
					SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(timePlanner);
				}
			}
			kv.Value.clear();
		}
	}

	public void dispose() {
		OnItemChange = null;
		onGameClose();
	}
}
