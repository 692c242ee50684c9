using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarnoVik;
using GarnoVik.Game;

public class DefenseArmy : DefenseBuilding, IUnitHolder
{
    #region VARIABLES
    //------------------------------------------------------
    //   CONSTANTES
    //------------------------------------------------------

    //------------------------------------------------------
    //   ATTRIBUT).
    //------------------------------------------------------
    private CapacityResource capacity;

    private IList<UnitHolderInfo> holdedUnitsInfo;

    //this stores the default cell of each unit.
    private IDictionary<int, Point> unitDefaultCell;

    //units that will be paint.
    private IList<Unit> squad;

    // cached instance of the defense army's unit model
    private UnitModel unitModel;

    // struct that will contain the unit ids
    private IList<int> unitIds;
    //------------------------------------------------------
    
    //------------------------------------------------------
    //   EVENTOS.
    //------------------------------------------------------
    public event ShowSignal OnShowSignal;

    public event CapacityChange OnCapacityChange;

    public delegate void CapacityChange(int current, int max);

    public event ListenersDependencies OnRegisterListenersHandler;
    public event ListenersDependencies OnUnRegisterListenersHandler;
    public delegate void ListenersDependencies();
    
    public delegate void ShowSignal(bool show);
    #endregion

    #region FUNÇÕES

    public DefenseArmy()
        : base()
    {
    }

    public override bool init(
        BattleMap world,
        BuildingModel buildingInfo,
        Team team,
        Point cell,
        int level,
        int id
        )
    {
        bool result = base.init(world, buildingInfo, team, cell, level, id);

        capacity = new CapacityResource(buildingModel.HousingSpace);
        holdedUnitsInfo = new List<UnitHolderInfo>();
        unitDefaultCell = new Dictionary<int, Point>();

        unitModel = BaseModel<UnitModel>.FindByName(buildingModel.DefaultUnit, 1);
        // allocate enough space for the 4 units, even if we dont have enough of that capacity
        squad = new List<Unit>(4);

        // we need to get the amount of units that this thing can have
        // we need to create all the units
        DefenseArmyLevelModel defenseArmyLevelModel = BaseModel<DefenseArmyLevelModel>.FindByName(buildingModel.Level.ToString(), 1);
        int maxUnits = defenseArmyLevelModel.getMaxUnits(unitModel.Name);
        unitIds = new List<int>(maxUnits);
        for (int i = 0; i < maxUnits; i++)
        {
            unitIds.Add(AdminID.getNextValidID());
        }

        if (Singleton<SceneManager>.Instance.isVillage() == true)
        {
            Singleton<BattleMap>.Instance.getDefArmyCollection().addDefenseArmy(this);
            getListenersInterface().addStartUpgradeListener(startUpgrade);
            getListenersInterface().addFinishUpgradeListener(finishUpgrade);
            //Espero SelectedListener se ejecute despues que CanBuildListener
            getListenersInterface().addCanBuildListener(canBuild, SelectedEventComparer.CAN_BUILD);
            getListenersInterface().addSelectedListener(setSelected, SelectedEventComparer.SELECTED);

            Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        }

        if (Singleton<SceneManager>.Instance.isLoadingScene() == false)
        {
            onBattleMapSceneWasLoaded();
        }

        return (result);
    }

    private void onBattleMapSceneWasLoaded()
    {
        if (Singleton<SceneManager>.Instance.isVillage() == true)
        {
            if (OnRegisterListenersHandler != null)
            {
                OnRegisterListenersHandler();
            }
        }
    }

    private void onMapSceneStartLoading(IScene oldScene, IScene curScene)
    {
        if (OnUnRegisterListenersHandler != null)
        {
            OnUnRegisterListenersHandler();
        }
    }

    public override void initDefense()
    {
        int arcRange = buildingModel.AttackRange;
        int minArcRange = buildingModel.MinAttackRange;
        convatRangeBehavior = new ArcherCombatRange(battleMap, string.Empty, arcRange, arcRange, minArcRange);
        sensoryMem = new BuildingSensorMemory(this, convatRangeBehavior);
        targSys = new BuildingTargetingSystem(this);

        targetSelectionRegulator = new Regulator(4.0f, true);
        visionUpdateRegulator = new Regulator(1.0f, true);

        targetSelectionRegulator = new Regulator(0.0f, true);
        visionUpdateRegulator = new Regulator(0.0f, true);

        stateMachine = new DefenseBuildingStateMachine(this);

        if (Singleton<SceneManager>.Instance.isAttackOrReplay() == true || Singleton<SceneManager>.Instance.isScout() == true)
        {
            stateMachine.setCurrentState(DetectUnitsDefenesArmyState.Instance);
        }
        else
        {
            stateMachine.setCurrentState(InactiveState.Instance);
        }
    }

    public bool setSelected(bool selected)
    {

        if (selected)
        {
            if (OnShowSignal != null)
            {
                OnShowSignal(false);
            }
        }
        //Ante de desparecer la flecha, cuando se selecciona el edificio muestra un instante la flecha nuevamente.
        else if (battleMapEntityController.isUpgrading() == false)
        {
            if (OnShowSignal != null)
            {
                OnShowSignal(true);
            }
        }
        return true;
    }

    public override void setCell(Point newCell)
    {
        Point shift = newCell - cell;

        base.setCell(newCell);

        if (buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY)
        {
            resetSquadPosition();
        }
        // TID_BUILDING_PVE_DEFENSE_ARMY
        else if (buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY)
        {
            resetSquadPosition(shift.x, shift.y);
        }
    }

    /**
	 * clear reset this DefenseArmy.
	 */
    public void clear()
    {
        unitDefaultCell.Clear();
        holdedUnitsInfo.Clear();
        capacity.clear();

        clearSquads();

        if (OnCapacityChange != null)
        {
            OnCapacityChange(capacity.getCapacity(), capacity.getMaxCapacity());
        }
    }

    /**
	 * clearSquad.
	 */
    private void clearSquads()
    {
        for (int i = 0; i < squad.Count; ++i)
        {
            battleMap.getDefenderTeam().removeUnitAtGamePlay(squad[i], true);
        }

        // reset the squad for future created units
        squad.Clear();
    }


    /**
      * Used to store the unit the player has selected to be deployed as a defense Unit.
      * @param newUnitModel UnitModel
      */
    public void changeUnitModel(UnitModel newUnitModel)
    {
        // param 1 should be the default defenders squad
        Client.sendCmd(CMD.ChangeDefenseArmyTid, this, getID().ToString(), newUnitModel.TID.ToStringAsInt());
        removeAndCreateNewUnits(newUnitModel);
    }

    private void removeAndCreateNewUnits(UnitModel newUnitModel)
    {
        // remove the old units
        clear();

        // set the new model
        unitModel = newUnitModel;

        // we need to get the amount of units that this thing can have
        // we need to create all the units
        DefenseArmyLevelModel defenseArmyLevelModel = BaseModel<DefenseArmyLevelModel>.FindByName(buildingModel.Level.ToString(), 1);
        int maxUnits = defenseArmyLevelModel.getMaxUnits(unitModel.Name);
        for (int i = 0; i < maxUnits; ++i)
        {
            // if we dont have an id, refill it with a new one
            // NOTE: it wont save the units since we dont care
            if (i < unitIds.Count)
            {
                createUnit(unitIds[i]);
            }
            else
            {
                // allocate a new id
                unitIds.Add(AdminID.getNextValidID());
                createUnit(unitIds[unitIds.Count - 1]);    // last one
            }
        }
    }

    private void orientUnits()
    {
        for (int i = 0; i < holdedUnitsInfo.Count; ++i)
        {
            Unit u = holdedUnitsInfo[i].unit;
            setIdleAndOrientUnit(u);
        }
    }

    private void setIdleAndOrientUnit(Unit u)
    {
        Utils.Orientation orientation = Unit.getOrientation(getCenter(), u.getCenter());

        if (orientation == Utils.Orientation.Or_S)
        {
            orientation = Utils.Orientation.Or_E;
        }
        else if (orientation == Utils.Orientation.Or_N)
        {
            orientation = Utils.Orientation.Or_W;
        }

        u.setAnimAndOr("idle", orientation);
    }

    private void rndStartStateTimeUnits()
    {
        for (int i = 0; i < holdedUnitsInfo.Count; ++i)
        {
            Unit u = holdedUnitsInfo[i].unit;

            u.getAnimSys().rndStartStateTime(2.0f);
        }
    }

    /**
	 * createUnit.
	 * @desc     @arg use this function on initial.
	 * @desc     @arg use this function when creating a army building.
	 * @desc     @arg use this function when resizing the width and height via player moving.
	 */
    public void createUnit(int unitID)
    {
        Team team = battleMap.getDefenderTeam();
        Unit unit = battleMap.fillSquad(unitID, unitModel, team);

        unit.setAnimAndOr("idle", Utils.Orientation.Or_S);

        this.squad.Add(unit);

        // NOTE: slow for computation power but only happens when changing the unit
        DefenseArmyLevelModel defenseArmyLevelModel = BaseModel<DefenseArmyLevelModel>.FindByName(buildingModel.Level.ToString(), 1);
        int maxUnits = defenseArmyLevelModel.getMaxUnits(unitModel.Name);
        if (this.squad.Count == maxUnits)
        {
            resetSquadPosition();
            orientUnits();
            rndStartStateTimeUnits();
        }

        if (OnCapacityChange != null)
        {
            OnCapacityChange(capacity.getCapacity(), capacity.getMaxCapacity());
        }
    }

    /**
	 * Destructor
	 */
    public override void destroy()
    {
        base.destroy();
        getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
        getListenersInterface().removeCanBuildListener(canBuild);
        getListenersInterface().removeSelectedListener(setSelected);
        clear();
    }

    /**
	 * resetSquadPosition.
	 * @desc     @arg reset x,y coordinate of squad to 0.
	 * @desc     @arg modify the supervisor-unit on the unit for default value.
	 */
    private void resetSquadPosition(int offsetx = 0, int offsety = 0)
    {
        if (squad == null || squad.Count == 0)
        {
            return;
        }

        //the default units placed in the grid positions described by indexes indicated in the below matrix.
        int[][] units_order_default = new int[][] { 
            new int[]{29},
            new int[]{21,37},
            new int[]{20,26,37},
            new int[]{20,26,43,37},
            new int[]{11,14,33,38,51},
            new int[]{30,12,18,45,33,51},
            new int[]{30,12,18,45,33,51, 14},
            new int[]{13,22,11,38,45,18,34,43}};

        //clear unit default cell dictionary.
        unitDefaultCell.Clear();

        holdedUnitsInfo.Clear();
        capacity.clear();

        int squadSize = squad.Count;
        bool isUnitsOrderDefined = squadSize - 1 < units_order_default.Length;
        int[] units_order = isUnitsOrderDefined ? units_order_default[squadSize - 1] : null;

        // NOTE: this cell is going to be overwritten if the units_order is defined for that
        Point defCell = isUnitsOrderDefined ? new Point() : getCenterCell() - new Point(1, 1);
        
        for (int i = 0; i < squad.Count; ++i)
        {
            if (isUnitsOrderDefined == true)
            {
                int cell = units_order[i];
                defCell = cell.indxToCell(buildingModel.Width) + this.cell;
            }

            updateUnitInDefenseArmy(squad[i], defCell);
        }
    }
    /**
	 * updateUnitInDefenseArmy.
	 * @desc     @arg use this function on resetSquadPosition.
	 * @desc     @arg use this function on createUnit.
	 */
    private void updateUnitInDefenseArmy(Unit unit, Point defaultCell)
    {
        //------------------------------------------
        //unit default-cell
        //------------------------------------------
        if (unit.cell.x.validCell(unit.cell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows) == true)
        {
            unit.clearCell();
        }

        GridExtensions.fixCellGivenSizeAndPos(battleMap.map.navGrid, ref defaultCell, unit.cellsCollH, unit.cellsCollW);

        int unitID = unit.getID();

        unitDefaultCell[unitID] = defaultCell;
        unit.spawn(defaultCell);
        unit.becomeStatic(true);

        //unit becomes the defense unit.
        // NOTE: unit is created with the 4 square centered but was designed with the left-up square
        holdedUnitsInfo.Add(new UnitHolderInfo(unit, true));

        //can receive the unitsAtBuilding.
        capacity.add(unit.unitModel.HousingSpace);

        Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, unitID, MessageType.Msg_AssociateWithDefenseArmy, this, true);
    }

    private int getMaxHoldedUnits()
    {
        int housingSpace = getHousingSpace();
        int totalCapacity = capacity.getMaxCapacity();
        return totalCapacity / housingSpace;
    }

    private int getHousingSpace()
    {
        return unitModel.HousingSpace;
    }

    public int getCapacity()
    {
        return capacity.getCapacity();
    }

    public int getMaxCapacity()
    {
        return capacity.getMaxCapacity();
    }

    public int getRemainingHoldedUnits()
    {
        int housingSpace = getHousingSpace();
        int totalCapacity = capacity.getMaxCapacity() - capacity.getCapacity();
        return totalCapacity / housingSpace;
    }

    public bool isFull()
    {
        return getMaxHoldedUnits() == getNumUnits();
    }

    public IList<Unit> getHoldedUnits()
    {
        IList<Unit> holdedUnits = new List<Unit>(holdedUnitsInfo.Count);
        for (int i = 0; i < holdedUnitsInfo.Count; ++i)
        {
            holdedUnits.Add(holdedUnitsInfo[i].unit);
        }
        return holdedUnits;
    }

    public void incresaseCapacity()
    {
        capacity.add(1);
    }

    public bool canAddCapacity(int capToAdd)
    {
        return capacity.canAdd(capToAdd);
    }

    public void removeUnit(Unit u)
    {
        // we are holding the unit
        for (int i = 0; i < holdedUnitsInfo.Count; ++i)
        {
            if (holdedUnitsInfo[i].unit == u)
            {
                holdedUnitsInfo.RemoveAt(i);
                capacity.take(u.unitModel.HousingSpace);
                break;
            }
        }

        // if we removed a unit that was part of the squad remove it from the squad too
        squad.Remove(u);
    }

    private void defenseArmyMoved()
    {
        for (int i = 0; i < holdedUnitsInfo.Count; ++i)
        {
            holdedUnitsInfo[i].isAtBuilding = false;
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, holdedUnitsInfo[i].unit.getID(), MessageType.Msg_DefenceArmyMoved, null, true);
        }
    }

    private bool canBuild(bool canBuild)
    {
        if (canBuild && Singleton<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
        {
            defenseArmyMoved();
        }
        return true;
    }

    protected override void startUpgrade()
    {
        // NOTE: Super method destroys the unit of the defense army when
        // the defense army is upgraded, that behaviour is not longer needed for defense army
        // it was only implemented to possibly clear the memory of the destroyed squad
        // so we are crossing it since the memory cost for defenseArmy is low and
        // will change in terms of number of units
		if( Singleton<SceneManager>.Instance.isVillage() == false )
		{
			base.startUpgrade();
		}

        clear();

        // reset the idents so the upgrade is an invalidation of the current state
        DefenseArmyLevelModel defenseArmyLevelModel = BaseModel<DefenseArmyLevelModel>.FindByName(buildingModel.Level.ToString(), 1);
        int maxUnits = defenseArmyLevelModel.getMaxUnits(unitModel.Name);
        unitIds.Clear();
        for (int i = 0; i < maxUnits; ++i)
        {
            unitIds.Add(AdminID.getNextValidID());
        }

        if (OnShowSignal != null)
        {
            OnShowSignal(false);
        }
    }

    private void finishUpgrade(bool finishOk)
    {
        if (finishOk == true)
        {
            if (isFull() == false)
            {
                if (battleMapEntityController.isSelected() == false)
                {
                    if (OnShowSignal != null)
                    {
                        OnShowSignal(true);
                    }
                }
            }
			this.setupUnitsAfterUpgrade();
        }
        else if (battleMapEntityController.isCreating() == true)
        {
            battleMap.getDefArmyCollection().removeDefenseArmy(this);
        }
		else
		{
			this.setupUnitsAfterUpgrade();
		}
    }
	public void setupUnitsAfterUpgrade() {
		// update the general information of the building
        capacity = new CapacityResource(buildingModel.HousingSpace);

        if (buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY)
        {
            UnitModel unitInfo = BaseModel<UnitModel>.FindByName(buildingModel.DefaultUnit, 1);

            int researchedUnitLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(unitInfo.TID);

            removeAndCreateNewUnits(BaseModel<UnitModel>.getByTID(unitInfo.TID, researchedUnitLevel));
        }
    }

    public override void onGameClose()
    {
        holdedUnitsInfo.Clear();
        capacity.clear();

        Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;

        OnRegisterListenersHandler = null;
        OnUnRegisterListenersHandler = null;
    }

    /**
	 * handleMessage
	 * @desc     @arg handle the message from destroyed DefenseArmy.
	 * @desc     @arg handle the message from production of unit.
	 * @desc     @arg handle the message from updated unit.
	 */
    override public bool handleMessage(Telegram msg)
    {
        if (base.handleMessage(msg))
        {
            return true;
        }

        switch (msg.msg)
        {
            case MessageType.Msg_SendDefenseArmyToTarget:
                {
                    return true;
                }

            case MessageType.Msg_BuildingUpgradeTimeFinished:
                {
                    battleMapEntityController.setUpgrading(false);

                    return true;
                }

            case MessageType.Msg_UnitArrivedAtBuilding:
                {
                    if (this.stateMachine.isInState(DetectUnitsDefenesArmyState.Instance) == false)
                    {
                        this.stateMachine.changeState(DetectUnitsDefenesArmyState.Instance);
                    }

                    Unit unit = (Unit)msg.extraInfo;
                    this.setAtBuilding(unit, true);

                    // gather animation
                    setIdleAndOrientUnit(unit);

                    return true;
                }
        }

        return false;
    }

    public void notifyUnitsToAttackTarget(BattleMapGameEntity target)
    {
        for (int i = 0; i < this.holdedUnitsInfo.Count; ++i)
        {
            UnitHolderInfo unitHolderInfo = this.holdedUnitsInfo[i];

            if (unitHolderInfo.isAtBuilding == true)
            {
                unitHolderInfo.isAtBuilding = false;
                Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, unitHolderInfo.unit.getID(), MessageType.Msg_DefenseArmyGiveMeTargetToAttack, target, true);
            }
        }
        //Regresa al estado Inactivo, se detiene.
        stateMachine.changeState(InactiveState.Instance);
    }

    public Point getDefenceArmyCell(int unitId)
    {
        return unitDefaultCell[unitId];
    }

    //判断是否从defenceArmy移动.
    public bool movedFromDefenceArmyCell(int unitId, Point curUnitCell)
    {
        return curUnitCell != unitDefaultCell[unitId];
    }

    public bool isAtBuilding(Unit unit)
    {
        for (int i = 0; i < holdedUnitsInfo.Count; ++i)
        {
            if (holdedUnitsInfo[i].unit == unit)
            {
                return holdedUnitsInfo[i].isAtBuilding;
            }
        }
        return false;
    }

    private void setAtBuilding(Unit u, bool inDefenseArmy)
    {
        for (int i = 0; i < this.holdedUnitsInfo.Count; ++i)
        {
            if (holdedUnitsInfo[i].unit == u)
            {
                holdedUnitsInfo[i].isAtBuilding = inDefenseArmy;
                break;
            }
        }
    }

    public int getUnitCount()
    {
        return this.squad.Count;
    }

    public UnitModel getUnitModel()
    {
        return unitModel;
    }

    public void setUnitModel(UnitModel unitModel)
    {
        this.unitModel = unitModel;
    }

    public IList<Unit> getSquad()
    {
        return squad;
    }

    /**
     * getNumUnits (the current size of the squad container)
     * @param void.
     * @return int.
     * @desc     @arg should be use this function for internal calling.
     */
    public int getNumUnits()
    {
        return holdedUnitsInfo.Count;
    }

    public IList<int> getUnitIDs()
    {
        return unitIds;
    }

    public void setUnitIDs(IList<int> ids)
    {
        unitIds = ids;
    }


    #endregion
}

public class UnitHolderInfo
{
    public Unit unit;
    public bool isAtBuilding;

    public UnitHolderInfo(Unit u, bool isAtBuilding)
    {
        unit = u;
        this.isAtBuilding = isAtBuilding;
    }
}
