/*
 * Counts buildings per building class. The class is read from each TID's level-1 BuildingModel,
 * and non-buildings or TIDs without a model are ignored.
 */
using System.Collections.Generic;

public class BuildingClassesCounter
{
    private Dictionary<string, int> _counts = new Dictionary<string, int>();

    public void checkAndAdd(TID tid)
    {
        string buildingClass = getBuildingClass(tid);
        if (buildingClass == null)
        {
            return;
        }
        int count;
        // For a class not seen before TryGetValue leaves count at 0, so the first add stores 1.
        _counts.TryGetValue(buildingClass, out count);
        _counts[buildingClass] = count + 1;
    }

    public void checkAndRemove(TID tid)
    {
        string buildingClass = getBuildingClass(tid);
        int count;
        // A count never drops below zero, and removing a class never added does nothing.
        if (buildingClass != null && _counts.TryGetValue(buildingClass, out count) && count > 0)
        {
            _counts[buildingClass] = count - 1;
        }
    }

    public void clear()
    {
        _counts.Clear();
    }

    private static string getBuildingClass(TID tid)
    {
        if (!PathFinderExtensions.isAnyBuilding(tid))
        {
            return null;
        }
        // The class comes from the level-1 model whatever the building's level.
        BuildingModel model = BaseModel<BuildingModel>.getByTID(tid, 1);
        return model != null ? model.BuildingClass : null;
    }
}
