/*
 * Keeps the items active in one category with a running total of their model CategoryCost and a
 * capacity limit. addItem and removeItem adjust the total step by step, while updateValues stores
 * a new limit and rebuilds the total from the list.
 */
using System.Collections.Generic;

public class ItemCategory {
	private List<Item> _activeItems;
	private int _curValue;
	private int _maxValue;

	public ItemCategory() {
		_activeItems = new List<Item>();
	}

	public List<Item> getActiveItems() {
		return _activeItems;
	}

	public void addItem(Item item) {
		_activeItems.Add(item);
		_curValue += item._model.CategoryCost;
	}

	public bool removeItem(Item item) {
		bool removed = _activeItems.Remove(item);
		// The cost is subtracted only when the item was in the list, so removing an absent item
		// leaves the total unchanged.
		if (removed) {
			_curValue -= item._model.CategoryCost;
		}
		return removed;
	}

	public void updateValues(int maxValue) {
		_maxValue = maxValue;
		_curValue = 0;
		for (int i = 0; i < _activeItems.Count; i++) {
			_curValue += _activeItems[i]._model.CategoryCost;
		}
	}

	public int getCurValue() {
		return _curValue;
	}

	public int getMaxValue() {
		return _maxValue;
	}

	public void clear() {
		_activeItems.Clear();
		_curValue = 0;
	}
}
