/*
 * Runs the building lifecycle of the village: placing a new building or trap, dragging placed
 * ones, upgrading, clearing obstacles, finishing early and cancelling. Each action checks its
 * rules in a fixed order and pays through pay, which can offer gems for a shortfall and then retry
 * the same action. It then changes the entity's controller and sends the matching command to the
 * server. A builder is taken when construction or an upgrade starts, and a one-shot listener gives
 * it back at the end. A new entity stays in _creatingEntity, off the map list, until the player
 * confirms it.
 */
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;

public class BuildingManager : Singleton<BuildingManager>
{
    public delegate void TownLevelChange(int level);

    public event TownLevelChange OnTownLevelChange;

    private WorkersManager _workersManager = new WorkersManager();

    // the new building (or trap) the player is placing, not built yet
    private BattleMapGameEntity _creatingEntity;

    // the cell the building the player moves comes from, and whether it can be built on the cells it stands on now
    private Point _movingFromCell;
    /// <summary>
    /// Set by grabEntityToMove and by every moveEntity; dropEntity reads it to decide whether a
    /// placed building snaps back.
    /// </summary>
    private bool _movingCanBuild;

    private void Awake()
    {
        // Paired with the unsubscribe in OnDestroy; there the null check allows for the
        // JSONManager singleton being gone first.
        Singleton<JSONManager>.Instance.OnBuildingsWereLoaded += onBuildingsWereLoaded;
    }

    private void OnDestroy()
    {
        if (Singleton<JSONManager>.Instance != null)
        {
            Singleton<JSONManager>.Instance.OnBuildingsWereLoaded -= onBuildingsWereLoaded;
        }
    }

    private void onBuildingsWereLoaded()
    {
        // Builders are tracked only in the player's own village: each building or trap already
        // upgrading at load takes one, plus the listener that returns it.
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

        // Fired after every load in any scene, so listeners get the town hall level even when it
        // did not change.
        if (OnTownLevelChange != null)
        {
            OnTownLevelChange(getMainBaseLevel());
        }
    }

    public WorkersManager getWorkersManager()
    {
        return _workersManager;
    }

    public int getMainBaseLevel()
    {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        // Without a map or defender team yet, the level is 0.
        if (battleMap == null || battleMap.getDefenderTeam() == null)
        {
            return 0;
        }
        IList<Building> townHalls = battleMap.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL);
        // Only the first town hall counts; with none the level is 0.
        return townHalls.Count > 0 ? townHalls[0].buildingModel.Level : 0;
    }

    public int getAmountBuilt(TID tid)
    {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        // Traps are counted by TID over all traps; everything else goes through the map's lookup
        // by type.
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
    /// Splits amount over storages of the resource (collectors excluded) in proportion to their max
    /// capacity, overwriting each amount. For example, 1000 over capacities 3000 and 1000 gives
    /// floor(1000*3000/4000) = 750 to the first storage and the remaining 250 to the last.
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
            // Multiplies in float, so amount * capacity cannot overflow int; with zero total
            // capacity every share starts at 0.
            int share = totalCapacity > 0 ? Mathf.FloorToInt((float)amount * capacity / totalCapacity) : 0;
            if (i == storages.Count - 1)
            {
                // The last storage takes the rounding remainder: 100 over three equal storages
                // gives 33, 33, then 34.
                share = left;
            }
            // Each share is kept between 0 and the storage's capacity, so a negative amount stores
            // 0.
            share = Mathf.Min(Mathf.Max(share, 0), capacity);
            left -= share;
            storages[i].setCurrentAmount(share);
        }
    }

    #region create and upgrade
    public void createNewEntity(ICommonModel commonModel)
    {
        // Only one new entity is placed at a time; an unconfirmed one is destroyed first.
        deleteBuildingIfCreating();

        BattleMap battleMap = Singleton<BattleMap>.Instance;
        Point cell;
        // Takes the first free spot, scanning rows upward and then columns rightward in big-tile
        // steps.
        if (!findFreeCell(battleMap, commonModel.getTotalSize(), out cell))
        {
            showMessage(TID.TID_INVALID_PLACEMENT);
            return;
        }

        BattleMapGameEntity entity;
        TrapModel trapModel = commonModel as TrapModel;
        if (trapModel != null)
        {
            // Gets a fresh ID but is not added to the map's entity list until buildCreatingEntity
            // confirms it.
            entity = battleMap.createTrap(trapModel, cell, battleMap.getDefenderTeam(), AdminID.getNextValidID());
        }
        else
        {
            entity = battleMap.createBuilding(commonModel.getTID(), commonModel.getLevel(), cell, battleMap.getDefenderTeam(), AdminID.getNextValidID());
        }

        _creatingEntity = entity;
        entity.getController().setPreCreating(true);
        entity.getController().setSelected(true, 0f);
        // Shows the confirm and cancel buttons for this entity.
        Singleton<GUIManager>.Instance.showSharedConfirmationButtons(entity, true);
    }

    /// <summary>
    /// buyMissingResource is true only when the gem dialog's retry calls this after the player
    /// accepts.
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

        // Checked again because the player may have dragged the entity onto a blocked spot.
        if (!isFreePlace(battleMap, entity.cell, model.getTotalSize()))
        {
            showMessage(TID.TID_INVALID_PLACEMENT);
            return false;
        }
        // A build with zero time needs no free builder.
        if (buildTimeSec > 0 && !Singleton<Requirements>.Instance.thereAreFreeBuilder())
        {
            showMessage(TID.TID_BUILDER_BUSY);
            return false;
        }
        // On a shortfall, pay opens a dialog and returns false; accepting calls this method again
        // with buying on, which repeats every check above.
        if (!pay(model.getResourceCost(), model.getCost(), buyMissingResource, () => buildCreatingEntity(true)))
        {
            return false;
        }

        // Cleared before the entity joins the map, so deleteBuildingIfCreating no longer destroys
        // it.
        _creatingEntity = null;
        Singleton<GUIManager>.Instance.showSharedConfirmationButtons(entity, false);
        entity.getController().setSelected(false, 0f);
        entity.getController().setPreCreating(false);
        battleMap.addEntity(entity);

        if (buildTimeSec > 0)
        {
            takeBuilder(entity);
            // Construction runs as an upgrade ending at now plus build time, for example 60 s from
            // now; the takeBuilder listener returns the builder when it ends.
            entity.getController().continueToUpgrade(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + buildTimeSec, true);
        }

        // The server gets the type as its numeric text and the corner cell coordinates.
        Client.sendCmd(CMD.BuyBuilding, entity, model.getTID().ToStringAsInt(), entity.cell.x.ToString(), entity.cell.y.ToString());
        battleMap.addEffectAndPlay(EffectModel.StartBuilding);
        Singleton<GUIManager>.Instance.updateShopData();
        return true;
    }

    public void deleteBuildingIfCreating()
    {
        if (_creatingEntity == null)
        {
            return;
        }

        BattleMapGameEntity entity = _creatingEntity;
        // Cleared first, so the field never points at a destroyed entity.
        _creatingEntity = null;

        Singleton<GUIManager>.Instance.showSharedConfirmationButtons(entity, false);
        entity.getController().setSelected(false, 0f);
        entity.destroy();
        Destroy(entity.gameObject);
    }

    /// <summary>
    /// Returns the entity a press on cell may drag, or null, and only in the village and only if
    /// that entity is selected. While a new entity is being placed, only it can be grabbed, and a
    /// press on any placed building returns null.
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
            // The helper gets the footprint as corner plus size minus one in each direction.
            bool onIt = TileUtils.cellInCellGroupEqual(cell.x, cell.y, _creatingEntity.cell.x, _creatingEntity.cell.y, size.x - 1, size.y - 1);
            entity = onIt ? _creatingEntity : null;
        }
        if (entity == null || !entity.getController().isSelected())
        {
            return null;
        }

        _movingFromCell = entity.cell;
        // A placed building starts on a valid spot; a new one may start on occupied ground, so it
        // is tested, excluding itself.
        _movingCanBuild = entity != _creatingEntity || isFreePlace(Singleton<BattleMap>.Instance, entity.cell, entity.getCommonModel().getTotalSize(), entity);
        return entity;
    }

    public void moveEntity(BattleMapGameEntity entity, Point cell)
    {
        LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
        int step = Constants.SMALL_TILE_PER_BIG_TILE;
        Point size = entity.getCommonModel().getTotalSize();
        // Snaps to big-tile steps and keeps the footprint inside the build area: with a step of 2,
        // x 7 becomes RoundToInt(3.5) * 2 = 8, then it is clamped to minX..maxX - size.x.
        cell = new Point(Mathf.Clamp(Mathf.RoundToInt((float)cell.x / step) * step, limit.minX, limit.maxX - size.x),
            Mathf.Clamp(Mathf.RoundToInt((float)cell.y / step) * step, limit.minY, limit.maxY - size.y));
        // Frames that stay within the same snapped cell do no work.
        if (cell == entity.cell)
        {
            return;
        }

        BattleMap battleMap = Singleton<BattleMap>.Instance;
        bool placed = entity != _creatingEntity;
        // Only a placed building on a valid spot holds cells in the map grid, so only then are its
        // old cells freed before it moves.
        if (placed && _movingCanBuild)
        {
            battleMap.map.unblockFromCenter(entity, true);
        }
        Vector2 center = entity.getCenter();
        entity.setCell(cell);
        // Shifts the transform by how far the center moved, which keeps any offset between
        // transform and cell.
        entity.transform.position += (Vector3)(entity.getCenter() - center);
        entity.GetComponentInChildren<BuildingGraphic>().setSoringOrder(TileUtils.calculateLayerSortingOrder(entity.calculateAndGetCollisionPivot(), 160));

        // Tested excluding the entity itself, so its own footprint does not block it.
        _movingCanBuild = isFreePlace(battleMap, cell, size, entity);
        if (placed && _movingCanBuild)
        {
            // On an invalid spot the building holds no grid cells until it reaches a valid one or
            // snaps back.
            battleMap.map.blockFromCenter(entity, true);
        }
        entity.getListenersInterface().notifyCanBuild(_movingCanBuild);
    }

    public void dropEntity(BattleMapGameEntity entity)
    {
        bool placed = entity != _creatingEntity;
        // A placed building released on an invalid spot snaps back to its start cell; moveEntity
        // then rechecks it, blocks it again and notifies listeners.
        if (placed && !_movingCanBuild)
        {
            moveEntity(entity, _movingFromCell);
        }
        else
        {
            entity.getListenersInterface().notifyCanBuild(_movingCanBuild);
        }

        // For a placed building that snapped back, this flag now holds the recheck of its starting
        // cell.
        if (_movingCanBuild)
        {
            entity.getListenersInterface().notifyBuildingLeftInARightPosition();
        }
        // Only a placed building that ended on a new cell tells the server; a new entity's cell
        // goes with its purchase.
        if (placed && entity.cell != _movingFromCell)
        {
            Client.sendCmd(CMD.MoveBuilding, entity, entity.getID().ToString(), entity.cell.x.ToString(), entity.cell.y.ToString());
        }
    }

    /// <summary>
    /// Checks in order: entity busy, already at the last level, town hall level for the next level,
    /// free builder, then payment. Each failure after the first shows a message.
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

        // Read only after the max-level check, so a next level exists here.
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
        // Accepting the gem dialog reruns the whole check with buying on.
        if (!pay(model.getResourceCost(), model.getUpgradeCost(), buyMissingResource, () => checkUpgradeEntity(entity, true)))
        {
            return false;
        }

        takeBuilder(entity);
        // The builder is taken before the upgrade starts, so its finish listener is already
        // registered.
        controller.startUpgrade();

        Client.sendCmd(CMD.UpgradeBuilding, entity, entity.getID().ToString());
        Singleton<BattleMap>.Instance.addEffectAndPlay(EffectModel.StartBuilding);
        return true;
    }

    public bool checkRemoveEntity(BattleMapGameEntity entity, bool buyMissingResource)
    {
        // A second removal of an entity already being removed is ignored.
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
        // The removal price is the entity's plain cost; the gem retry reruns every check above.
        if (!pay(model.getResourceCost(), model.getCost(), buyMissingResource, () => checkRemoveEntity(entity, true)))
        {
            return false;
        }

        // Removal takes no builder.
        entity.getController().startRemove();
        Client.sendCmd(CMD.ClearObstacle, entity, entity.getID().ToString());
        return true;
    }

    /// <summary>
    /// Finishes a running removal at once, or otherwise finishes the construction or upgrade as
    /// successful, and tells the server which of the two it was.
    /// </summary>
    public void finishNowEntity(BattleMapGameEntity entity)
    {
        BattleMapEntityController controller = entity.getController();
        if (controller.isRemoving())
        {
            controller.finishRemove();
            // The cast picks the sendCmd overload taking an object, so the clearing command
            // carries no entity.
            Client.sendCmd(CMD.FinishNowClearing, (object)null, entity.getID().ToString());
        }
        else
        {
            controller.finishUpgrade(true);
            Client.sendCmd(CMD.FinishNowBuilding, entity, entity.getID().ToString());
        }
    }

    /// <summary>
    /// Refunds the full price and stops the action: the removal cost, the build cost of a new
    /// building, or the upgrade cost. A cancelled new building leaves the map and the shop data is
    /// refreshed.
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
        // An idle entity has nothing to cancel.
        if (!controller.isUpgrading())
        {
            return;
        }

        bool creating = controller.isCreating();
        // A new building under construction refunds its build cost, and an upgrade refunds its
        // upgrade cost.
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
    /// Returns true only after taking cost. It fails with a message when the storage maximum cannot
    /// hold the cost. A shortfall either opens a gem dialog, which returns false and lets
    /// acceptance run buyAndRetry, or, when buying, spends gems and adds the missing amount first.
    /// For example, a cost of 500 with 300 held buys 200, raising the total to 500, and then takes
    /// 500, leaving 0.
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
                // The gem price is worked out now and captured; the dialog shows this value.
                info.buttonAmountMethod = () => gems;
                info.acceptMethod = buyAndRetry;
                Singleton<GUIManager>.Instance.showConfirmationDialog(info);
                return false;
            }
            // If the gems cannot be spent, no resource is added or taken.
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
    /// Takes one builder now and registers a one-shot finish listener that gives it back. On
    /// success the listener also awards construction XP and plays the completion effect.
    /// </summary>
    private void takeBuilder(BattleMapGameEntity entity)
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.BUILDER, -1);

        // Declared as null first so the delegate can refer to itself and unsubscribe.
        BuildingControllerListeners.FinishUpgradeListener freeBuilder = null;
        freeBuilder = delegate(bool ok)
        {
            // Removes itself first, so each construction or upgrade returns exactly one builder.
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

    private bool findFreeCell(BattleMap battleMap, Point size, out Point cell)
    {
        LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
        int step = Constants.SMALL_TILE_PER_BIG_TILE;
        // Loops stop where the footprint would pass the upper bound, so every candidate fits
        // inside the build area.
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
        // On failure, cell holds a default Point and should not be used.
        cell = new Point();
        return false;
    }

    /// <summary>
    /// A spot is free when no environment entity overlaps it, no building or trap other than entity
    /// overlaps it, and every navGrid cell of the footprint holds TID_NONE.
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
        // Every footprint cell is read: a 2x2 at (4,4) checks x 4..5 and y 4..5, and any value
        // other than TID_NONE blocks.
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
        // All these messages show in red.
        Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(text, parameters), Color.red);
    }
    #endregion

    public void onGameClose()
    {
        // Closing the game while placing throws away the unbought entity.
        deleteBuildingIfCreating();
    }
}
