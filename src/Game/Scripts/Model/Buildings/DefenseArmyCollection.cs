/*
 * Holds a duplicate-free list of defense army unit holders; removing one that is not in the list
 * changes nothing.
 */
using System.Collections.Generic;

public class DefenseArmyCollection
{
    private List<IUnitHolder> _defenseArmies = new List<IUnitHolder>();

    public void addDefenseArmy(IUnitHolder defenseArmy)
    {
        if (!_defenseArmies.Contains(defenseArmy))
        {
            _defenseArmies.Add(defenseArmy);
        }
    }

    public void removeDefenseArmy(IUnitHolder defenseArmy)
    {
        _defenseArmies.Remove(defenseArmy);
    }

    public void clear()
    {
        _defenseArmies.Clear();
    }
}
