using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;

/// <summary>
/// The buildings of the village on the battle map: town hall level, how many of a kind are built,
/// the builders, and the resources kept in the storages.
/// </summary>
public class BuildingManager : Singleton<BuildingManager>
{
    public delegate void TownLevelChange(int level);

    public event TownLevelChange OnTownLevelChange;

    private WorkersManager _workersManager = new WorkersManager();

    // the new building (or trap) the player is placing, not built yet
    private BattleMapGameEntity _creatingEntity;

    // the cell the building the player moves comes from, and whether it can be built on the cells it stands on now
    private Point _movingFromCell;
    private bool _movingCanBuild;

    private void Awake()
    {
        Singleton<JSONManager>.Instance.OnBuildingsWereLoaded += onBuildingsWereLoaded;
    }

    private void OnDestroy()
    {
        if (Singleton<JSONManager>.Instance != null)
        {
            Singleton<JSONManager>.Instance.OnBuildingsWereLoaded -= onBuildingsWereLoaded;
        }
    }

    /// <summary>
    /// The village's buildings and traps are loaded: each one being built or upgraded keeps a builder busy.
    /// </summary>
    private void onBuildingsWereLoaded()
    {
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            BattleMap battleMap = Singleton<BattleMap>.Instance;
            List<BattleMapGameEntity> entities = new List<BattleMapGameEntity>(battleMap.getAllBuidings());
            entities.AddRange(battleMap.getAllTraps());
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i].getController().isUpgrading())
                {
                    takeBuilder(entities[i]);
                }
            }
        }

        if (OnTownLevelChange != null)
        {
            OnTownLevelChange(getMainBaseLevel());
        }
    }

    public WorkersManager getWorkersManager()
    {
        return _workersManager;
    }

    /// <summary>
    /// The level of the town hall, 0 while there is none.
    /// </summary>
    public int getMainBaseLevel()
    {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        if (battleMap == null || battleMap.getDefenderTeam() == null)
        {
            return 0;
        }
        IList<Building> townHalls = battleMap.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL);
        return townHalls.Count > 0 ? townHalls[0].buildingModel.Level : 0;
    }

    public int getAmountBuilt(TID tid)
    {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        if (PathFinderExtensions.isAnyTrap(tid))
        {
            int traps = 0;
            IList<Trap> allTraps = battleMap.getAllTraps();
            for (int i = 0; i < allTraps.Count; i++)
            {
                if (allTraps[i].trapModel.TID == tid)
                {
                    traps++;
                }
            }
            return traps;
        }
        return battleMap.getAllBuidingsByType(tid).Count;
    }

    /// <summary>
    /// Spreads amount over the storages of the resource, each one in proportion to its capacity.
    /// </summary>
    public void distributeResourcesAmoungStorages(EResource resource, int amount)
    {
        IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidings();
        List<BuildingResource> storages = new List<BuildingResource>();
        int totalCapacity = 0;
        for (int i = 0; i < buildings.Count; i++)
        {
            BuildingResource br = buildings[i] as BuildingResource;
            if (br != null && !br.isBuildingCollector() && br.getResource() == resource)
            {
                storages.Add(br);
                totalCapacity += br.getCollector().getMaxCapacity();
            }
        }

        int left = amount;
        for (int i = 0; i < storages.Count; i++)
        {
            int capacity = storages[i].getCollector().getMaxCapacity();
            int share = totalCapacity > 0 ? Mathf.FloorToInt((float)amount * capacity / totalCapacity) : 0;
            if (i == storages.Count - 1)
            {
                share = left;
            }
            share = Mathf.Min(Mathf.Max(share, 0), capacity);
            left -= share;
            storages[i].setCurrentAmount(share);
        }
    }

    #region create and upgrade
    /// <summary>
    /// Puts a new building or trap of the model (from the shop) on the first free place of the village for the
    /// player to build it there (accept) or not (cancel); the one being placed before goes away.
    /// </summary>
    public void createNewEntity(ICommonModel commonModel)
    {
        deleteBuildingIfCreating();

        BattleMap battleMap = Singleton<BattleMap>.Instance;
        Point cell;
        if (!findFreeCell(battleMap, commonModel.getTotalSize(), out cell))
        {
            showMessage(TID.TID_INVALID_PLACEMENT);
            return;
        }

        BattleMapGameEntity entity;
        TrapModel trapModel = commonModel as TrapModel;
        if (trapModel != null)
        {
            entity = battleMap.createTrap(trapModel, cell, battleMap.getDefenderTeam(), AdminID.getNextValidID());
        }
        else
        {
            entity = battleMap.createBuilding(commonModel.getTID(), commonModel.getLevel(), cell, battleMap.getDefenderTeam(), AdminID.getNextValidID());
        }

        _creatingEntity = entity;
        entity.getController().setPreCreating(true);
        entity.getController().setSelected(true, 0f);
        Singleton<GUIManager>.Instance.showSharedConfirmationButtons(entity, true);
    }

    /// <summary>
    /// Builds the entity being placed where it stands: pays its cost (with gems for the resources missing when
    /// buyMissingResource, after the player says so), takes a builder while it is built and tells the server.
    /// </summary>
    public bool buildCreatingEntity(bool buyMissingResource = false)
    {
        if (_creatingEntity == null)
        {
            return false;
        }

        BattleMapGameEntity entity = _creatingEntity;
        ICommonModel model = entity.getCommonModel();
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        int buildTimeSec = model.getTotalUpgradeInSec();

        if (!isFreePlace(battleMap, entity.cell, model.getTotalSize()))
        {
            showMessage(TID.TID_INVALID_PLACEMENT);
            return false;
        }
        if (buildTimeSec > 0 && !Singleton<Requirements>.Instance.thereAreFreeBuilder())
        {
            showMessage(TID.TID_BUILDER_BUSY);
            return false;
        }
        if (!pay(model.getResourceCost(), model.getCost(), buyMissingResource, () => buildCreatingEntity(true)))
        {
            return false;
        }

        _creatingEntity = null;
        Singleton<GUIManager>.Instance.showSharedConfirmationButtons(entity, false);
        entity.getController().setSelected(false, 0f);
        entity.getController().setPreCreating(false);
        battleMap.addEntity(entity);

        if (buildTimeSec > 0)
        {
            takeBuilder(entity);
            entity.getController().continueToUpgrade(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + buildTimeSec, true);
        }

        Client.sendCmd(CMD.BuyBuilding, entity, model.getTID().ToStringAsInt(), entity.cell.x.ToString(), entity.cell.y.ToString());
        battleMap.addEffectAndPlay(EffectModel.StartBuilding);
        Singleton<GUIManager>.Instance.updateShopData();
        return true;
    }

    /// <summary>
    /// The entity being placed goes away without being built.
    /// </summary>
    public void deleteBuildingIfCreating()
    {
        if (_creatingEntity == null)
        {
            return;
        }

        BattleMapGameEntity entity = _creatingEntity;
        _creatingEntity = null;

        Singleton<GUIManager>.Instance.showSharedConfirmationButtons(entity, false);
        entity.getController().setSelected(false, 0f);
        entity.destroy();
        Destroy(entity.gameObject);
    }

    /// <summary>
    /// The entity a finger down on the cell of the village takes to move it: the new one being placed, else the
    /// selected building standing there; null if none.
    /// </summary>
    public BattleMapGameEntity grabEntityToMove(Point cell)
    {
        SceneManager sceneManager = Singleton<SceneManager>.Instance;
        if (sceneManager.isLoadingScene() || !sceneManager.isVillage())
        {
            return null;
        }

        BattleMapGameEntity entity = Singleton<BattleMap>.Instance.getBuildingAtCell(cell);
        if (_creatingEntity != null)
        {
            Point size = _creatingEntity.getCommonModel().getTotalSize();
            bool onIt = TileUtils.cellInCellGroupEqual(cell.x, cell.y, _creatingEntity.cell.x, _creatingEntity.cell.y, size.x - 1, size.y - 1);
            entity = onIt ? _creatingEntity : null;
        }
        if (entity == null || !entity.getController().isSelected())
        {
            return null;
        }

        _movingFromCell = entity.cell;
        _movingCanBuild = entity != _creatingEntity || isFreePlace(Singleton<BattleMap>.Instance, entity.cell, entity.getCommonModel().getTotalSize(), entity);
        return entity;
    }

    /// <summary>
    /// Moves the entity the player holds to the big tile of the cell inside the building limits. A building of the
    /// village frees the cells it leaves and takes the new ones if they are free; the listeners hear whether it can be
    /// built there.
    /// </summary>
    public void moveEntity(BattleMapGameEntity entity, Point cell)
    {
        LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
        int step = Constants.SMALL_TILE_PER_BIG_TILE;
        Point size = entity.getCommonModel().getTotalSize();
        cell = new Point(Mathf.Clamp(Mathf.RoundToInt((float)cell.x / step) * step, limit.minX, limit.maxX - size.x),
            Mathf.Clamp(Mathf.RoundToInt((float)cell.y / step) * step, limit.minY, limit.maxY - size.y));
        if (cell == entity.cell)
        {
            return;
        }

        BattleMap battleMap = Singleton<BattleMap>.Instance;
        bool placed = entity != _creatingEntity;
        if (placed && _movingCanBuild)
        {
            battleMap.map.unblockFromCenter(entity, true);
        }
        Vector2 center = entity.getCenter();
        entity.setCell(cell);
        entity.transform.position += (Vector3)(entity.getCenter() - center);
        entity.GetComponentInChildren<BuildingGraphic>().setSoringOrder(TileUtils.calculateLayerSortingOrder(entity.calculateAndGetCollisionPivot(), 160));

        _movingCanBuild = isFreePlace(battleMap, cell, size, entity);
        if (placed && _movingCanBuild)
        {
            battleMap.map.blockFromCenter(entity, true);
        }
        entity.getListenersInterface().notifyCanBuild(_movingCanBuild);
    }

    /// <summary>
    /// The finger leaves the entity it moved. A building of the village on free cells stays there, and the server is
    /// told; on cells taken it goes back where it was. The new one being placed stays: its accept button is off while
    /// it can't be built there.
    /// </summary>
    public void dropEntity(BattleMapGameEntity entity)
    {
        bool placed = entity != _creatingEntity;
        if (placed && !_movingCanBuild)
        {
            moveEntity(entity, _movingFromCell);
        }
        else
        {
            entity.getListenersInterface().notifyCanBuild(_movingCanBuild);
        }

        if (_movingCanBuild)
        {
            entity.getListenersInterface().notifyBuildingLeftInARightPosition();
        }
        if (placed && entity.cell != _movingFromCell)
        {
            Client.sendCmd(CMD.MoveBuilding, entity, entity.getID().ToString(), entity.cell.x.ToString(), entity.cell.y.ToString());
        }
    }

    /// <summary>
    /// Starts the upgrade of the entity to its next level if it can: not busy nor at its last level, town hall level
    /// enough, a free builder and the cost paid (with gems for the resources missing when buyMissingResource, after
    /// the player says so). It tells the player what is missing otherwise.
    /// </summary>
    public bool checkUpgradeEntity(BattleMapGameEntity entity, bool buyMissingResource)
    {
        BattleMapEntityController controller = entity.getController();
        if (controller.isPreCreating() || controller.isUpgrading() || controller.isRemoving())
        {
            return false;
        }

        ICommonModel model = entity.getCommonModel();
        if (model.getLevel() == model.getLastLevel().getLevel())
        {
            showMessage(TID.TID_TEXT_MAX_LEVEL);
            return false;
        }

        ICommonModel nextLevel = model.getNextLevel();
        if (!Singleton<Requirements>.Instance.haveEnoughBuildingLevel(nextLevel, TID.TID_BUILDING_TOWN_HALL))
        {
            showMessage(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL,
                new KeyValuePair<string, string>("<level>", nextLevel.getTHLevel().ToString()));
            return false;
        }
        if (!Singleton<Requirements>.Instance.thereAreFreeBuilder())
        {
            showMessage(TID.TID_BUILDER_BUSY);
            return false;
        }
        if (!pay(model.getResourceCost(), model.getUpgradeCost(), buyMissingResource, () => checkUpgradeEntity(entity, true)))
        {
            return false;
        }

        takeBuilder(entity);
        controller.startUpgrade();

        Client.sendCmd(CMD.UpgradeBuilding, entity, entity.getID().ToString());
        Singleton<BattleMap>.Instance.addEffectAndPlay(EffectModel.StartBuilding);
        return true;
    }

    /// <summary>
    /// Starts the removal of the obstacle if it is not being removed: a forest not closed in by others, the town hall
    /// level it needs and its clear cost paid (with gems for the resources missing when buyMissingResource, after the
    /// player says so), it tells the server.
    /// </summary>
    public bool checkRemoveEntity(BattleMapGameEntity entity, bool buyMissingResource)
    {
        if (entity.getController().isRemoving())
        {
            return false;
        }
        if (!Singleton<Requirements>.Instance.canRemoveEntityForestFull(entity))
        {
            showMessage(TID.TID_CANT_REMOVE_FOREST_BLOCKED);
            return false;
        }
        if (!Singleton<Requirements>.Instance.canRemoveEntityForestTHLevel(entity, getMainBaseLevel()))
        {
            showMessage(TID.TID_CANT_REMOVE_REQUIRES_TOWNHALL_LEVEL,
                new KeyValuePair<string, string>("<level>", ((EnvironmentEntity)entity).envModel.TownHallLevel.ToString()));
            return false;
        }

        ICommonModel model = entity.getCommonModel();
        if (!pay(model.getResourceCost(), model.getCost(), buyMissingResource, () => checkRemoveEntity(entity, true)))
        {
            return false;
        }

        entity.getController().startRemove();
        Client.sendCmd(CMD.ClearObstacle, entity, entity.getID().ToString());
        return true;
    }

    /// <summary>
    /// Ends now the creation, upgrade or removal of the entity (its gems are paid) and tells the server.
    /// </summary>
    public void finishNowEntity(BattleMapGameEntity entity)
    {
        BattleMapEntityController controller = entity.getController();
        if (controller.isRemoving())
        {
            controller.finishRemove();
            Client.sendCmd(CMD.FinishNowClearing, (object)null, entity.getID().ToString());
        }
        else
        {
            controller.finishUpgrade(true);
            Client.sendCmd(CMD.FinishNowBuilding, entity, entity.getID().ToString());
        }
    }

    /// <summary>
    /// Stops the creation, upgrade or removal of the entity and gives its cost back; a new building or trap leaves the
    /// map. It tells the server.
    /// </summary>
    public void cancelEntity(BattleMapGameEntity entity)
    {
        BattleMapEntityController controller = entity.getController();
        ICommonModel model = entity.getCommonModel();
        ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        if (controller.isRemoving())
        {
            resM.modifyCurrentValue(model.getResourceCost(), model.getCost());
            controller.finishRemove(false);
            Client.sendCmd(CMD.CancelClearing, entity, entity.getID().ToString());
            Singleton<GUIManager>.Instance.resetButtons();
            return;
        }
        if (!controller.isUpgrading())
        {
            return;
        }

        bool creating = controller.isCreating();
        resM.modifyCurrentValue(model.getResourceCost(), creating ? model.getCost() : model.getUpgradeCost());
        controller.finishUpgrade(false);
        if (creating)
        {
            controller.setSelected(false, 0f);
            Singleton<BattleMap>.Instance.removeEntity(entity);
            Singleton<GUIManager>.Instance.updateShopData();
        }
        Client.sendCmd(CMD.CancelConstruction, entity, entity.getID().ToString());
    }

    /// <summary>
    /// Pays cost of the resource. When some is missing, the player is first asked to buy it with gems (buyAndRetry
    /// does it); with buyMissingResource the gems are spent and the missing resource added.
    /// </summary>
    private bool pay(EResource resource, int cost, bool buyMissingResource, GUIConfirmationDialogInfo.ButtonMethod buyAndRetry)
    {
        ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        if (!Singleton<Requirements>.Instance.haveEnoughResourceMaximum(resource, cost))
        {
            showMessage(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
            return false;
        }

        int missing = cost - resM.getCurrentValue(resource);
        if (missing > 0)
        {
            int gems = resM.gemsForResource(resource, missing);
            if (!buyMissingResource)
            {
                GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
                info.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
                info.mainText = TID.TID_BUY_MISSING_RESOURCE;
                info.mainTextParameters.Add(new KeyValuePair<string, string>("<current>", missing.ToString()));
                info.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", ResourceManager.EresourceToString(resource)));
                info.oneButton = false;
                info.buttonAmountMethod = () => gems;
                info.acceptMethod = buyAndRetry;
                Singleton<GUIManager>.Instance.showConfirmationDialog(info);
                return false;
            }
            if (!Singleton<GUIManager>.Instance.spendGems(gems))
            {
                return false;
            }
            resM.modifyCurrentValue(resource, missing);
        }

        resM.modifyCurrentValue(resource, -cost);
        return true;
    }

    /// <summary>
    /// A builder works on the entity until its creation or upgrade ends; when it ends well the player gets the
    /// construction XP.
    /// </summary>
    private void takeBuilder(BattleMapGameEntity entity)
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.BUILDER, -1);

        BuildingControllerListeners.FinishUpgradeListener freeBuilder = null;
        freeBuilder = delegate(bool ok)
        {
            entity.getListenersInterface().removeFinishUpgradeListener(freeBuilder);

            ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            resM.modifyCurrentValue(EResource.BUILDER, 1);
            if (ok)
            {
                resM.modifyCurrentValue(EResource.EXPERIENCE, entity.getCommonModel().getConstructionXP(), entity);
                Singleton<BattleMap>.Instance.addEffectAndPlay(EffectModel.BuildingComplete);
            }
        };
        entity.getListenersInterface().addFinishUpgradeListener(freeBuilder);
    }

    /// <summary>
    /// The first place inside the building limits, on the big tiles, with nothing on it.
    /// </summary>
    private bool findFreeCell(BattleMap battleMap, Point size, out Point cell)
    {
        LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
        int step = Constants.SMALL_TILE_PER_BIG_TILE;
        for (int y = limit.minY; y + size.y <= limit.maxY; y += step)
        {
            for (int x = limit.minX; x + size.x <= limit.maxX; x += step)
            {
                cell = new Point(x, y);
                if (isFreePlace(battleMap, cell, size))
                {
                    return true;
                }
            }
        }
        cell = new Point();
        return false;
    }

    /// <summary>
    /// No building, obstacle or trap but the entity itself (if given) on the cells of the given size from cell.
    /// </summary>
    private bool isFreePlace(BattleMap battleMap, Point cell, Point size, BattleMapGameEntity entity = null)
    {
        if (battleMap.isEnvEntityAtCell(cell, size.x, size.y))
        {
            return false;
        }
        List<BattleMapGameEntity> entities = new List<BattleMapGameEntity>(battleMap.getAllBuidings());
        entities.AddRange(battleMap.getAllTraps());
        for (int i = 0; i < entities.Count; i++)
        {
            Point otherSize = entities[i].getCommonModel().getTotalSize();
            if (entities[i] != entity && TileUtils.cellGroupInCellGroupEqual(cell.x, cell.y, size.x - 1, size.y - 1,
                entities[i].cell.x, entities[i].cell.y, otherSize.x - 1, otherSize.y - 1))
            {
                return false;
            }
        }
        for (int j = cell.y; j < cell.y + size.y; j++)
        {
            for (int i = cell.x; i < cell.x + size.x; i++)
            {
                if (battleMap.map.navGrid.getValue(i, j) != (int)TID.TID_NONE)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private void showMessage(TID text, params KeyValuePair<string, string>[] parameters)
    {
        Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(text, parameters), Color.red);
    }
    #endregion

    public void onGameClose()
    {
        deleteBuildingIfCreating();
    }
}
