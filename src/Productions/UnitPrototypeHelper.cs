/*
 * Ordered list of unit groups, each a type ID, level and count, with lookup by type and level,
 * count changes by index or by key, and totals of units and housing space. Lookup is a linear scan
 * that returns the first match or -1. Counts are not bounded: removing units only decrements, and
 * a group leaves the list only through removeAt or clear. Callers that work by index, such as
 * UnitProduction, keep other lists aligned with this one.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UnitPrototypeHelper
{
    public List<UnitPrototype> unitPrototypes;

    public UnitPrototypeHelper()
    {
        this.unitPrototypes = new List<UnitPrototype>(1);
    }

    /// <summary>
    /// A single TID_FOOTMAN group at level 1 with 100 units.
    /// </summary>
    public static UnitPrototypeHelper createDefault()
    {
        UnitPrototypeHelper result = new UnitPrototypeHelper();

        result.addUnits(TID.TID_FOOTMAN, 1, 100);

        return result;
    }

    /// <summary>
    /// Builds new UnitPrototype objects, so later count changes on either helper do not affect the
    /// other.
    /// </summary>
    public void copy(UnitPrototypeHelper other)
    {
        IList<UnitPrototype> otherUnitPrototypes = other.getUnitPrototypes();
        unitPrototypes = new List<UnitPrototype>(otherUnitPrototypes.Count);

        for (int i = 0; i < otherUnitPrototypes.Count; i++)
        {
            createAndAddUnitPrototype(otherUnitPrototypes[i].tid, otherUnitPrototypes[i].unitLevel, otherUnitPrototypes[i].nUnits);
        }
    }

    public void createAndAddUnitPrototype(TID TID, int level, int numUnits)
    {
        UnitPrototype unitProt = new UnitPrototype();
        unitProt.tid = TID;
        unitProt.unitLevel = level;
        unitProt.nUnits = numUnits;

        unitPrototypes.Add(unitProt);
    }

    public void addUnits(int indx, int numUnits)
    {
        unitPrototypes[indx].nUnits += numUnits;
    }

    /// <summary>
    /// Merges into an existing group or appends a new one.
    /// </summary>
    public void addUnits(TID tid, int unitLevel, int numUnits)
    {
        if (getUnitPrototypeIndx(tid, unitLevel) != -1)
        {
            addUnits(getUnitPrototypeIndx(tid, unitLevel), numUnits);
        }
        else
        {
            createAndAddUnitPrototype(tid, unitLevel, numUnits);
        }
    }

    public void removeUnits(int indx, int numUnits)
    {
        unitPrototypes[indx].nUnits -= numUnits;
    }

    /// <summary>
    /// An unknown type and level gives index -1, and the list indexer then throws.
    /// </summary>
    public void removeUnits(TID tid, int unitLevel, int numUnits)
    {
        removeUnits(getUnitPrototypeIndx(tid, unitLevel), numUnits);
    }

    public void removeAt(int indx)
    {
        unitPrototypes.RemoveAt(indx);
    }

    /// <summary>
    /// True only at exactly zero; a count pushed below zero is not reported as completed.
    /// </summary>
    public bool isUnitPrototypeCompletedAt(int indx)
    {
        return (unitPrototypes[indx].nUnits == 0);
    }

    public void addOrIncUnitPrototype(TID tid, int level, int numUnits)
    {
        int index = getUnitPrototypeIndx(tid, level);
        if (index != -1)
        {
            unitPrototypes[index].nUnits += numUnits;
        }
        else
        {
            createAndAddUnitPrototype(tid, level, numUnits);
        }
    }

    public int getUnitPrototypeIndx(TID TID, int level)
    {
        for (int i = 0; i < unitPrototypes.Count; i++)
        {
            if (unitPrototypes[i].tid == TID && unitPrototypes[i].unitLevel == level)
            {
                return i;
            }
        }
        return -1;
    }

    public UnitPrototype getUnitPrototype(TID TID, int level)
    {
        int index = getUnitPrototypeIndx(TID, level);
        if (index != -1)
        {
            return getPrototypeAt(index);
        }
        return null;
    }

    /// <summary>
    /// An out-of-range index is logged and yields null instead of an exception, so callers must
    /// check for null.
    /// </summary>
    public UnitPrototype getPrototypeAt(int indx)
    {
        try
        {
            return unitPrototypes[indx];
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return null;
        }
    }

    /// <summary>
    /// True only for an empty list, unlike hasZeroUnits, which is also true when every group has a
    /// count of zero or less.
    /// </summary>
    public bool isCompleted()
    {
        return unitPrototypes.Count == 0;
    }

    public int getUnitCount()
    {
        int result = 0;
        for (int i = 0; i < unitPrototypes.Count; i++)
        {
            result += unitPrototypes[i].nUnits;
        }

        return result;
    }

    public List<UnitPrototypeHelper.UnitPrototype> getUnitPrototypes()
    {
        return unitPrototypes;
    }

    public IIterator getUnitPrototypesIter()
    {
        return new UnitProtIterator(unitPrototypes);
    }

    public int getUnitPrototypesCount()
    {
        return unitPrototypes.Count;
    }

    public bool hasZeroUnits()
    {
        for (int i = 0; i < unitPrototypes.Count; i++)
        {
            if (unitPrototypes[i].nUnits > 0)
            {
                return false;
            }
        }
        return true;
    }

    public void clear()
    {
        unitPrototypes.Clear();
    }

    /// <summary>
    /// Sums each group's model HousingSpace times its count, e.g. 3 units of space 2 plus 1 unit of
    /// space 5 gives 11.
    /// </summary>
    public int getHousingSpace()
    {
        int result = 0;
        IIterator iter = getUnitPrototypesIter();

        while (iter.hasNext())
        {
            UnitPrototypeHelper.UnitPrototype proto = (UnitPrototypeHelper.UnitPrototype)iter.next();
            TID tid = proto.tid;
            int level = proto.unitLevel;

            int nUnits = proto.nUnits;
            int unitHousingSpace = BaseModel<UnitModel>.getByTID(tid, level).HousingSpace;
            result += unitHousingSpace * nUnits;
        }


        return result;
    }

    public class UnitPrototype
    {
        public TID tid;
        public int unitLevel;
        public int nUnits;
    }

    /// <summary>
    /// Walks the live list without a snapshot; calling next past the end throws.
    /// </summary>
    public class UnitProtIterator : IIterator
    {
        private IList<UnitPrototype> group;
        private int position;

        public UnitProtIterator(IList<UnitPrototype> group)
        {
            this.group = group;
            position = 0;
        }

        public bool hasNext()
        {
            return position < group.Count;
        }

        public System.Object next()
        {
            System.Object result = group[position];
            position++;
            return result;
        }
    }
}
