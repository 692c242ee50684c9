/*
 * Holds one inventory item: its id, source caravan id and ItemModel, plus runtime state (in-use
 * flag, attached behavior and the model of a contained item). Most getters read through _model, so
 * it must be set. Empty and locked slots are items whose model TID is the empty or lock value.
 */
using UnityEngine;

public class Item {
	public ItemModel _model;

	private int _id;
	private int _fromCaravanID;
	private ItemModel _containsItemModel;
	private bool _using;
	private IItemBehavior _behavior;

	public Item(int id, int fromCaravanID, ItemModel model) {
		_id = id;
		_fromCaravanID = fromCaravanID;
		_model = model;
	}

	public int getID() {
		return _id;
	}

	public void setID(int id) {
		_id = id;
	}

	public int getFromCaravanID() {
		return _fromCaravanID;
	}

	public ItemModel getModel() {
		return _model;
	}

	public TID getTID() {
		return _model.TID;
	}

	public int getlevel() {
		return _model.Level;
	}

	public string getName() {
		return _model.getName();
	}

	public string getCategory() {
		return _model.ItemCategory;
	}

	public Sprite getCategorySprite() {
		// The sprite name is built from the lowercased category, so category "UNITS" gives
		// "gui_item_category_units".
		return SpriteCache.Instance.getGUISprite("gui_item_category_" + getCategory().ToLower());
	}

	public bool isEmpty() {
		return _model.TID == TID.TID_ITEM_EMPTY;
	}

	public bool isLock() {
		return _model.TID == TID.TID_ITEM_LOCK;
	}

	// not an empty or locked slot
	public bool isItem() {
		return !isEmpty() && !isLock();
	}

	public TID getChestTID() {
		// Finds the chest whose ItemAssociated equals this item's TID name. Reading .TID requires
		// such a chest row to exist.
		return BaseModel<ChestModel>.findByProperty("ItemAssociated", _model.TID.ToString()).TID;
	}

	public ItemModel getContainsItemModel() {
		return _containsItemModel;
	}

	public void setContainsItemModel(ItemModel containsItemModel) {
		_containsItemModel = containsItemModel;
	}

	public void setUsing(bool isUsing) {
		_using = isUsing;
	}

	public bool isInUse() {
		return _using;
	}

	public IItemBehavior getBehavior() {
		return _behavior;
	}

	public void setBehavior(IItemBehavior behavior) {
		_behavior = behavior;
	}
}
