/*
 * Keeps a duplicate-free list of army camp buildings. For a unit, it picks the first camp, in
 * order of adding, whose collector still has room for the unit's housing space.
 */
using System.Collections.Generic;

public class ArmyCampSelector
{
    private List<BuildingResource> _armyCamps = new List<BuildingResource>();

    public void addArmyCamp(BuildingResource armyCamp)
    {
        if (!_armyCamps.Contains(armyCamp))
        {
            _armyCamps.Add(armyCamp);
        }
    }

    public void removeArmyCamp(BuildingResource armyCamp)
    {
        _armyCamps.Remove(armyCamp);
    }

    public BuildingResource getArmyCampCanHoldUnit(Unit u)
    {
        for (int i = 0; i < _armyCamps.Count; i++)
        {
            Collector collector = _armyCamps[i].getCollector();
            // A camp fits when amount plus housing space stays within capacity. For example, 18 +
            // 2 <= 20 fits, but 19 + 2 does not.
            if (collector.getAmount() + u.unitModel.HousingSpace <= collector.getMaxCapacity())
            {
                return _armyCamps[i];
            }
        }
        return null;
    }

    public bool canHoldUnitInAnyArmyCamp(Unit u)
    {
        return getArmyCampCanHoldUnit(u) != null;
    }

    public void clear()
    {
        _armyCamps.Clear();
    }
}
