/*
 * Keeps at most one production per building, either unit or resource, in a list. The add methods
 * create a production or extend the existing one. Once startAllProductions has run, Update
 * advances every production that is not paused each frame. A due unit is produced only if
 * population room allows, and a resource production pauses itself while its storage is full.
 * Completed productions leave the list and raise OnProductionFinish. Start events are held back
 * until startAllProductions replays them.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitProductionManager : Singleton<UnitProductionManager>
{
    public delegate void ProductionUpdated(int buildingID, Productions.Production production);

    public delegate void ProduceAUnit(int buildingID, TID tid, int level, int unitID);

    public event ProductionUpdated OnProductionStart;
    public event ProductionUpdated OnProductionFinish;
    public event ProductionUpdated OnProductionPaused;
    public event ProductionUpdated OnProductionChanged;

    public event ProduceAUnit OnProduceAUnit;

    /// <summary>
    /// One entry per buildingID, because the add methods reuse an existing entry; lookups are a
    /// linear search.
    /// </summary>
    private IList<Productions.Production> _productions = new List<Productions.Production>();

    /// <summary>
    /// False until startAllProductions runs; it gates both Update and the start event in
    /// startProduction.
    /// </summary>
    private bool _started;

    #region Queries

    public bool isProductionOn(int buildingID)
    {
        return getProduction(buildingID) != null;
    }

    public bool isProductionPaused(int buildingID)
    {
        Productions.Production production = getProduction(buildingID);
        // A building with no production counts as paused.
        return production == null || production.isPaused();
    }

    public Productions.Production getProduction(int buildingID)
    {
        for (int i = 0; i < _productions.Count; i++)
        {
            if (_productions[i].buildingID == buildingID)
            {
                return _productions[i];
            }
        }
        return null;
    }

    public IList<Productions.Production> getAllProductions()
    {
        // Returns the live list, so changes made by callers affect the manager.
        return _productions;
    }

    #endregion

    #region Queues

    public void addProduction(int buildingID, int buildingLvl, int unitID, TID tid, int unitLevel, float remainingSecFirstUnit, double completeTimeFirstUnit, bool paused = false)
    {
        // Any existing production for this building must be a unit production; otherwise the
        // explicit cast throws InvalidCastException.
        Productions.UnitProduction production = (Productions.UnitProduction)getProduction(buildingID);
        if (production == null)
        {
            production = new Productions.UnitProduction(buildingID, buildingLvl, unitID, tid, unitLevel, paused, remainingSecFirstUnit, completeTimeFirstUnit);
            production.setPaused(paused);
            startProduction(production);
        }
        else
        {
            production.addOrIncUnitPrototype(tid, unitLevel, unitID);
            productionChanged(production);
        }
    }

    public void addResourceProduction(int buildingID, int buildingLvl, TID buildingTID, TID resourceTID, int nResourceUnits, double completeTimeFirstUnit, float remainingSecFirstUnit)
    {
        Productions.ResourceProduction production = (Productions.ResourceProduction)getProduction(buildingID);
        if (production == null)
        {
            production = new Productions.ResourceProduction(buildingID, buildingLvl, buildingTID, resourceTID, nResourceUnits, completeTimeFirstUnit, remainingSecFirstUnit);
            startProduction(production);
        }
        else
        {
            production.addResourceUnits(nResourceUnits);
            productionChanged(production);
        }
    }

    public void removePartOfTheProduction(int buildingID, int buildingLvl, TID tid, int unitLevel)
    {
        // The building must have a unit production, or this call throws.
        Productions.UnitProduction production = (Productions.UnitProduction)getProduction(buildingID);
        production.removeOrDecUnitPrototype(tid, unitLevel);

        // Removing the last queued prototype finishes the production and drops it from the list.
        if (production.isCompleted())
        {
            finishProduction(production);
        }
        else
        {
            productionChanged(production);
        }
    }

    public void finishOneUnitOfTheProductionInProgress(int buildingID)
    {
        // Completes the in-progress unit at once, with no timer, pause or population check.
        produceUnit((Productions.UnitProduction)getProduction(buildingID));
    }

    public void pauseProduction(int buildingID, bool paused)
    {
        Productions.Production production = getProduction(buildingID);
        // Only a real change is applied. On resume the complete time moves back by the time spent
        // paused: pausedSec 1000 and a resume at 1300 add 300 s.
        if (paused != production.isPaused())
        {
            if (!paused)
            {
                delayCompleteTime(production, SingletonEntity<GlobalTimePlanner>.Instance.nowSec() - production.pausedSec);
            }
            production.setPaused(paused);
        }

        // Raised even when the paused state did not change.
        if (OnProductionPaused != null)
        {
            OnProductionPaused(buildingID, production);
        }
    }

    public void startAllProductions()
    {
        _started = true;

        // Announces productions that were added before the start, since startProduction held back
        // their events.
        for (int i = 0; i < _productions.Count; i++)
        {
            if (OnProductionStart != null)
            {
                OnProductionStart(_productions[i].buildingID, _productions[i]);
            }
        }
    }

    public void reset()
    {
        _productions.Clear();
        _started = false;
    }

    #endregion

    #region Update

    private void Update()
    {
        if (!_started)
        {
            return;
        }

        float dt = Time.deltaTime;
        // Iterates backwards because finishProduction removes the current item from the list.
        int i = _productions.Count;
        while (i-- > 0)
        {
            Productions.Production production = _productions[i];

            if (production.isUnitProdution())
            {
                updateUnitProduction((Productions.UnitProduction)production, dt);
            }
            else
            {
                updateResourceProduction((Productions.ResourceProduction)production, dt);
            }
        }
    }

    private void updateUnitProduction(Productions.UnitProduction production, float dt)
    {
        if (production.isPaused())
        {
            return;
        }

        production.update(dt);

        if (production.needToProduce())
        {
            production.setNeedToProduce(false);

            UnitPrototypeHelper.UnitPrototype prototype = production.getUnitProtoypeInProgress();
            int housingSpace = BaseModel<UnitModel>.getByTID(prototype.tid, prototype.unitLevel).HousingSpace;
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            // Example: population 18, housing 3, max 20 gives 21 > 20, so the production pauses.
            // The due flag is already cleared and nothing here resumes it.
            if (rm.getCurrentValue(EResource.POBLATION) + housingSpace <= rm.getMaxValue(EResource.POBLATION))
            {
                produceUnit(production);
            }
            else
            {
                pauseProduction(production.buildingID, true);
            }
        }
    }

    private void updateResourceProduction(Productions.ResourceProduction production, float dt)
    {
        EResource resource = tidToEResource(production.resourceTID);
        bool full = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(resource);
        // A resource production pauses when storage fills and resumes when it has room; both go
        // through pauseProduction, so the complete time shifts by the pause.
        if (full != production.isPaused())
        {
            pauseProduction(production.buildingID, full);
        }
        if (production.isPaused())
        {
            return;
        }

        production.update(dt);

        if (production.needToProduce())
        {
            production.setNeedToProduce(false);
            // One resource unit per due tick. The event carries the resource TID, the building
            // level and unitID -1.
            production.removeResourceUnits(1);

            if (OnProduceAUnit != null)
            {
                OnProduceAUnit(production.buildingID, production.resourceTID, production.buildingLvl, -1);
            }

            if (production.isCompleted())
            {
                finishProduction(production);
            }
            else
            {
                productionChanged(production);
            }
        }
    }

    #endregion

    #region Helper Functions

    private void produceUnit(Productions.UnitProduction production)
    {
        TID tid = production.getPrototypeInProgressTID();
        int level = production.getPrototypeInProgressLevel();
        int unitID = production.removeUnitAndUpdateTimeForNextUnit();

        if (OnProduceAUnit != null)
        {
            OnProduceAUnit(production.buildingID, tid, level, unitID);
        }

        if (production.isCompleted())
        {
            finishProduction(production);
        }
        else
        {
            productionChanged(production);
        }

        int housingSpace = BaseModel<UnitModel>.getByTID(tid, level).HousingSpace;
        // Population grows by the unit's housing space only after the produce and finish or
        // changed events have been raised.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.POBLATION, housingSpace);
    }

    private void startProduction(Productions.Production production)
    {
        _productions.Add(production);

        // Before startAllProductions no event is raised here; that method reports the production
        // later.
        if (_started && OnProductionStart != null)
        {
            OnProductionStart(production.buildingID, production);
        }
    }

    private void finishProduction(Productions.Production production)
    {
        _productions.Remove(production);

        if (OnProductionFinish != null)
        {
            OnProductionFinish(production.buildingID, production);
        }
    }

    private void productionChanged(Productions.Production production)
    {
        if (OnProductionChanged != null)
        {
            OnProductionChanged(production.buildingID, production);
        }
    }

    private void delayCompleteTime(Productions.Production production, double delaySec)
    {
        // Unit productions shift the in-progress prototype's first-unit complete time, and
        // resource productions shift their completeTime.
        if (production.isUnitProdution())
        {
            ((Productions.UnitProduction)production).getTimeProtoypeInProgress().completeTimeFirstUnit += delaySec;
        }
        else
        {
            ((Productions.ResourceProduction)production).completeTime += delaySec;
        }
    }

    private static EResource tidToEResource(TID tid)
    {
        // Scans from GEMS up to SIZE and returns SIZE when no resource maps to the TID.
        for (EResource res = EResource.GEMS; res != EResource.SIZE; ++res)
        {
            if (ResourceManager.EResourceToTID(res) == tid)
            {
                return res;
            }
        }
        return EResource.SIZE;
    }

    #endregion
}
