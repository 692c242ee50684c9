using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void ItemSelectedChanged(int selected);
public delegate void ItemSpawn(int selected);

/**
 * The units and spells the attacker can deploy in a battle, the one selected and the mana to cast the spells.
 */
public class AttackItems
{
    public event ItemSelectedChanged OnItemSelectedChanged;
    public event ItemSpawn OnItemSpawn;
    public event ManaChanged OnUpdateManaCounter;

    private List<AttackItem> _items;
    private int _selectedIndx;
    private int _currentMana;
    private int _totalMana;

    public AttackItems()
    {
        _items = new List<AttackItem>();
        _selectedIndx = -1;
    }

    public void addItem(AttackItem item)
    {
        item.setAttackItems(this);
        _items.Add(item);
    }

    public IList<AttackItem> getItems()
    {
        return _items;
    }

    public AttackItem getItem(int indx)
    {
        return _items[indx];
    }

    /**
     * The item selected, null when none is
     */
    public AttackItem getItemSelected()
    {
        if (_selectedIndx < 0)
            return null;
        return _items[_selectedIndx];
    }

    public void setSelectedIndx(int indx)
    {
        _selectedIndx = indx;
        if (OnItemSelectedChanged != null)
            OnItemSelectedChanged(indx);
    }

    public bool isTypeOfSelectedItem(Type type)
    {
        AttackItem item = getItemSelected();
        return item != null && item.GetType() == type;
    }

    /**
     * The player chose the item at indx (a button of the deploy bar, or a command of a replay): it becomes the selected one
     */
    public void performAction(int indx)
    {
        setSelectedIndx(indx);
    }

    /**
     * The selected item was deployed on the map
     */
    public void spawnSelectedItem()
    {
        AttackItem item = getItemSelected();
        item.spawn();
        if (OnItemSpawn != null)
            OnItemSpawn(_selectedIndx);
    }

    #region mana

    public int getCurrentMana()
    {
        return _currentMana;
    }

    public void setCurrentMana(int mana)
    {
        _currentMana = mana;
        notifyManaChanged();
    }

    public int getTotalMana()
    {
        return _totalMana;
    }

    public void setTotalMana(int mana)
    {
        _totalMana = mana;
    }

    public void addMana(int mana)
    {
        _currentMana += mana;
        notifyManaChanged();
    }

    private void notifyManaChanged()
    {
        if (OnUpdateManaCounter != null)
            OnUpdateManaCounter(_currentMana);
    }

    #endregion

    public void clear()
    {
        _items.Clear();
        _selectedIndx = -1;
        _currentMana = 0;
        _totalMana = 0;
    }
}
