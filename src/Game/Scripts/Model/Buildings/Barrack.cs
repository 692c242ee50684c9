/*
 * Runs a barrack's unit training queue in the village. It queues and cancels units through the
 * shared UnitProductionManager, charges or refunds their training resource, and reports each
 * change with Client.sendCmd. _productionCapacity holds the housing space currently queued against
 * the building's UnitProduction limit. That space goes up when a unit is queued, goes down on
 * cancel or when a unit is produced, and is rebuilt from the manager's queue by checkCapacity.
 * Production is paused during an upgrade and resumed when the upgrade ends or population frees up.
 */
using System;
using GarnoVik.Game;

public class Barrack : Building
{
    public delegate void ListenersDependencies();

    public delegate void CapacityChange();

    /// <summary>
    /// Assigned at the end of init and used by the queue, cancel and finish methods. The scene
    /// callbacks read the singleton directly instead, so calling them earlier in init does not
    /// depend on this field.
    /// </summary>
    private UnitProductionManager _prodMan;

    /// <summary>
    /// Created only in village scenes and null elsewhere. checkCapacity allows for that, but the
    /// other methods that use this field need init to have run in a village.
    /// </summary>
    private CapacityResource _productionCapacity;

    //Used to suppress the sound when massive producing units. Otherwise you are going to hear 1000's of annoying sounds!
    private bool _soundPerUnit = true;

    public event ListenersDependencies OnRegisterListenersHandler;

    public event ListenersDependencies OnUnRegisterListenersHandler;

    /// <summary>
    /// Raised with no arguments whenever queued housing space or its maximum changes; listeners
    /// read the new values through getCapacity.
    /// </summary>
    public event CapacityChange OnCapacityChange;

    public Barrack()
        : base() { }

    public override bool init(
        BattleMap world,
        BuildingModel buildingModel,
        Team team,
        Point cell,
        int level,
        int id
        )
    {
        bool result = base.init(world, buildingModel, team, cell, level, id);

        // Village-only wiring: scene, upgrade and population listeners plus the capacity object.
        // In other scenes the barrack only gets _prodMan.
        if (Singleton<SceneManager>.Instance.isVillage() == true)
        {
            Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
            getController().getListeners().addStartUpgradeListener(handleStartUpgrade);
            getController().getListeners().addFinishUpgradeListener(handleFinishUpgrade);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, onChangeInPoblation);

            _productionCapacity = new CapacityResource(buildingModel.UnitProduction);
            checkCapacity();
        }

        // When no scene is loading, the scene-loaded work runs now instead of waiting for
        // OnBattleMapSceneWasLoaded.
        if (Singleton<SceneManager>.Instance.isLoadingScene() == false)
        {
            onBattleMapSceneWasLoaded();
        }

        _prodMan = Singleton<UnitProductionManager>.Instance;

        return (result);
    }

    private void onBattleMapSceneWasLoaded()
    {
        if (Singleton<SceneManager>.Instance.isVillage() == true)
        {
            // Unregister is raised before register, so a listener that was already attached is not
            // attached twice.
            if (OnRegisterListenersHandler != null)
            {
                OnUnRegisterListenersHandler?.Invoke();
                OnRegisterListenersHandler();
            }

            // Removing a handler that is not attached does nothing, so each remove-then-add pair
            // leaves exactly one subscription per event, however many times the scene loads.
            Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onProduceAUnitHandler;
            Singleton<UnitProductionManager>.Instance.OnProduceAUnit += onProduceAUnitHandler;
            Singleton<UnitProductionManager>.Instance.OnProductionChanged -= onProductionChanged;
            Singleton<UnitProductionManager>.Instance.OnProductionChanged += onProductionChanged;
        }

        // Runs in every scene, but does nothing unless _productionCapacity was created in a
        // village.
        checkCapacity();
    }

    private void onMapSceneStartLoading(IScene oldScene, IScene curScene)
    {
        if (OnUnRegisterListenersHandler != null)
        {
            OnUnRegisterListenersHandler();
        }

        Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onProduceAUnitHandler;
        Singleton<UnitProductionManager>.Instance.OnProductionChanged -= onProductionChanged;
    }

    public void handleStartUpgrade()
    {
        // Only an active production is paused; handleFinishUpgrade resumes it.
        if (Singleton<UnitProductionManager>.Instance.isProductionOn(getID()) == true)
        {
            Singleton<UnitProductionManager>.Instance.pauseProduction(getID(), true);
        }
    }

    public void handleFinishUpgrade(bool ok)
    {
        // The new level's UnitProduction becomes the maximum while the queued housing space is
        // kept. These steps run whatever value ok has.
        _productionCapacity.setMaxCapacity(buildingModel.UnitProduction);

        if (OnCapacityChange != null)
        {
            OnCapacityChange();
        }

        if (Singleton<UnitProductionManager>.Instance.isProductionOn(getID()) == true)
        {
            Singleton<UnitProductionManager>.Instance.pauseProduction(getID(), false);
        }
    }

    public void addUnitToProduction(UnitModel unitInfo)
    {
        _soundPerUnit = true;
        // The end time is the planner's current time in seconds plus the unit's training time.
        _prodMan.addProduction(
            getID(),
            buildingModel.Level,
            AdminID.getNextValidID(),
            unitInfo.TID,
            unitInfo.Level,
            -1,
            SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + unitInfo.TrainingTime,
            false);

        // Pairs with the take in removeUnitToProduction and onProduceAUnitHandler, so queued
        // housing space stays balanced.
        _productionCapacity.add(unitInfo.HousingSpace);

        //Fire a message so the UI can listen in case the gem bar need to hobble down
        if (OnCapacityChange != null)
        {
            OnCapacityChange();
        }

        // The upper-cased resource name must match an EResource member name exactly, or Enum.Parse
        // throws. By then the queue and capacity changes above have already been made, but nothing
        // has been charged or sent yet.
        EResource resourceToDiscount = (EResource)System.Enum.Parse(typeof(EResource), unitInfo.TrainingResource.ToUpper());
        // A negative amount charges the player; removeUnitToProduction passes the positive cost to
        // refund it.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resourceToDiscount, -unitInfo.TrainingCost);
        Client.sendCmd(CMD.TrainUnit, this, getID().ToString(), ((int)unitInfo.TID).ToString());
    }

    public void removeUnitToProduction(UnitModel unitInfo)
    {
        _prodMan.removePartOfTheProduction(getID(), buildingModel.Level, unitInfo.TID, unitInfo.Level);

        _productionCapacity.take(unitInfo.HousingSpace);
        //Fire a message so the UI can listen in case the gem bar need to hobble down
        if (OnCapacityChange != null)
        {
            OnCapacityChange();
        }

        EResource resourceToDiscount = (EResource)System.Enum.Parse(typeof(EResource), unitInfo.TrainingResource.ToUpper());
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resourceToDiscount, unitInfo.TrainingCost);
        // The trailing argument reports a count of 1 for this cancel call.
        Client.sendCmd(CMD.CancelUnitProduction, this, getID().ToString(), ((int)unitInfo.TID).ToString(), 1.ToString());
    }

    public void finishProduction(int gemsToFinishNow)
    {
        Productions.UnitProduction unitProd = (Productions.UnitProduction)_prodMan.getProduction(getID());
        UnitPrototypeHelper.UnitPrototype currUnitProtoInProduction = unitProd.getUnitProtoypeInProgress();

        UnitModel unitInfo = BaseModel<UnitModel>.getByTID(currUnitProtoInProduction.tid, currUnitProtoInProduction.unitLevel);

        ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        // Silences the per-unit sound in onProduceAUnitHandler while units are finished in bulk; a
        // single sound plays after the loop.
        _soundPerUnit = false;
        bool iteratingProd = true;
        int unitCount = 0;
        // Population is re-read on each pass, so the loop stops once the next unit's housing space
        // would pass the maximum. If each finished unit adds its housing space, then with
        // population 20 of 25 and housing 2, units finish at 20 and 22, and the loop stops at 24
        // because 26 > 25.
        while (iteratingProd && rm.getCurrentValue(EResource.POBLATION) + unitInfo.HousingSpace <= rm.getMaxValue(EResource.POBLATION))
        {
            _prodMan.finishOneUnitOfTheProductionInProgress(getID());
            unitCount += 1;

            // The loop ends when the queue empties. Otherwise the next unit's model is looked up
            // again only when its TID differs from the previous one.
            if (_prodMan.isProductionOn(getID()) == true)
            {
                currUnitProtoInProduction = unitProd.getUnitProtoypeInProgress();
                if (currUnitProtoInProduction.tid != unitInfo.TID)
                {
                    unitInfo = BaseModel<UnitModel>.getByTID(currUnitProtoInProduction.tid, currUnitProtoInProduction.unitLevel);
                }
            }
            else
            {
                iteratingProd = false;
            }
        }
        _soundPerUnit = true;

        battleMap.addEffectAndPlay("TrainingFinished", 0, 0, 0, 0, 0);

        // Sent once for the whole batch, not once per finished unit.
        Client.sendCmd(CMD.FinishNowTrainUnit, getID().ToString());
    }

    public void onProduceAUnitHandler(int buildingID, TID tid, int level, int unitID)
    {
        // Every subscribed barrack receives this event, so only the one whose ID matches acts.
        if (isMyID(buildingID) == true)
        {
            UnitModel unitInfo = BaseModel<UnitModel>.getByTID(tid, level);
            _productionCapacity.take(unitInfo.HousingSpace);
            if (OnCapacityChange != null)
            {
                OnCapacityChange();
            }

            if (_soundPerUnit == true)
            {
                battleMap.addEffectAndPlay("TrainingFinished", 0, 0, 0, 0, 0);
            }
        }
    }

    public void onProductionChanged(int buildingID, Productions.Production production)
    {
        if (isMyID(buildingID) == true)
        {
            Productions.UnitProduction unitProd = production as Productions.UnitProduction;
            // A production that is paused but not completed resumes only when population has room
            // for the housing space of the unit in progress.
            if (unitProd.isPaused() == true && unitProd.isCompleted() == false)
            {
                int requieredSpace = BaseModel<UnitModel>.getByTID(unitProd.getUnitProtoypeInProgress().tid, unitProd.getUnitProtoypeInProgress().unitLevel).HousingSpace;
                if (Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, requieredSpace) == true)
                {
                    Singleton<UnitProductionManager>.Instance.pauseProduction(buildingID, false);
                }
            }
        }
    }

    public void onChangeInPoblation(int currentPob, int maxPob)
    {
        // Resumes on any free population slot while not upgrading. Unlike onProductionChanged, it
        // does not compare against the next unit's housing space.
        if (getController().isUpgrading() == false && currentPob < maxPob && Singleton<UnitProductionManager>.Instance.isProductionOn(getID()) == true)
        {
            Singleton<UnitProductionManager>.Instance.pauseProduction(getID(), false);
        }
    }

    public void checkCapacity()
    {
        if (_productionCapacity == null)
        {
            return;
        }

        // Rebuilt from scratch to match the manager: cleared, then set to the housing space the
        // production's prototype helper reports.
        _productionCapacity.clear();

        if (Singleton<UnitProductionManager>.Instance.isProductionOn(getID()) == true)
        {
            Productions.UnitProduction unitProd = (Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(getID());
            int housingSpace = unitProd.getUnitPrototypeHelper().getHousingSpace();
            _productionCapacity.add(housingSpace);
        }
    }

    public bool canAddToProduction(int housingSpace)
    {
        // With 18 queued of a maximum of 20, housing space 2 fits (20 <= 20), but 3 does not (21 >
        // 20).
        return (_productionCapacity.getCapacity() + housingSpace <= _productionCapacity.getMaxCapacity());
    }

    public CapacityResource getCapacity()
    {
        return _productionCapacity;
    }

    #region FUNÇÕES

    //--------------------------------------------------------------------------------------
    private void OnDestroy()
    {
        // Each singleton is checked before it is used, since the instance may be null at this
        // point.
        if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        }
        // Listeners attached through OnRegisterListenersHandler are told to detach along with the
        // barrack.
        if (OnUnRegisterListenersHandler != null)
        {
            OnUnRegisterListenersHandler();
        }
        if (Singleton<UnitProductionManager>.Instance != null)
        {
            Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onProduceAUnitHandler;
            Singleton<UnitProductionManager>.Instance.OnProductionChanged -= onProductionChanged;
        }
        if (Singleton<DataPersistent>.Instance)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION, onChangeInPoblation);
        }
        getController().getListeners().removeStartUpgradeListener(handleStartUpgrade);
        getController().getListeners().removeFinishUpgradeListener(handleFinishUpgrade);
    }
    //--------------------------------------------------------------------------------------

    #endregion
}
