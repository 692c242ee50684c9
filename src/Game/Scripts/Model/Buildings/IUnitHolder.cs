using System.Collections.Generic;

public interface IUnitHolder
{
    IList<Unit> getHoldedUnits();
    void removeUnit(Unit u);
}
