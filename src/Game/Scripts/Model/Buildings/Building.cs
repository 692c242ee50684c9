/*
 * Battle-map entity for a placed building. init copies the size, hit points and bounding radius
 * from the model and places the building on the grid. Damage updates the HP bar and calls
 * onDestroyed once hit points reach zero. Upgrade listeners swap in the next-level model, and
 * camouflage messages toggle detectability.
 */
using UnityEngine;

public class Building : BattleMapGameEntity
{
    public BuildingModel buildingModel;

    private HPBar _hpBar;
    private bool _upgradingToNextLevel;
    private bool _detectable;

    public bool isWall
    {
        get { return buildingModel.TID == TID.TID_BUILDING_WALL; }
    }

    public virtual bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id)
    {
        init(id, world);
        this.buildingModel = buildingModel;
        this.team = team;
        cellsCollW = buildingModel.BuildingW;
        cellsCollH = buildingModel.BuildingH;
        hitPoints = buildingModel.Hitpoints;
        _detectable = true;
        // The larger footprint side is scaled by the half tile width; for example, a 3x2 building
        // gets 3 * HALF_TILE_SIZE_X.
        boundingRadius = Mathf.Max(buildingModel.BuildingW, buildingModel.BuildingH) * Constants.HALF_TILE_SIZE_X;
        // Through the override below, setCell also recomputes center.
        setCell(cell);

        // Upgrade listeners are added only when the entity has a controller.
        if (battleMapEntityController != null)
        {
            getListenersInterface().addStartUpgradeListener(onStartUpgrade);
            getListenersInterface().addFinishUpgradeListener(onFinishUpgrade);
        }
        return true;
    }

    private void onStartUpgrade()
    {
        // An upgrade started while the building is still being created does not count as a
        // level-up.
        _upgradingToNextLevel = !getController().isCreating();
    }

    /// <summary>
    /// Swaps to the next-level model and refills hit points only if the upgrade succeeded, was a
    /// real level-up and a next level exists. The flag is cleared in every case.
    /// </summary>
    private void onFinishUpgrade(bool ok)
    {
        if (ok && _upgradingToNextLevel)
        {
            BuildingModel nextLevel = buildingModel.getBMNextLevel();
            if (nextLevel != null)
            {
                buildingModel = nextLevel;
                hitPoints = buildingModel.Hitpoints;
            }
        }
        _upgradingToNextLevel = false;
    }

    public override ICommonModel getCommonModel()
    {
        return buildingModel;
    }

    public override void setCell(Point newCell)
    {
        base.setCell(newCell);
        updateCenter();
    }

    public override void updateCenter()
    {
        center = getCenterCell().gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
    }

    public Point getBlockingPivotCell()
    {
        return calculateAndGetCollisionPivot();
    }

    public bool isDisabled()
    {
        return !isAlive();
    }

    // a camouflage spell hides it for a while
    public bool isDetectable()
    {
        return _detectable;
    }

    /// <summary>
    /// The base class sees the telegram first; only messages it leaves unhandled reach the
    /// detectability cases.
    /// </summary>
    public override bool handleMessage(Telegram msg)
    {
        if (base.handleMessage(msg))
        {
            return true;
        }

        switch (msg.msg)
        {
            case MessageType.Msg_MakeBuildingUndetectable:
                _detectable = false;
                return true;

            case MessageType.Msg_MakeBuildingDetectable:
                _detectable = true;
                return true;
        }
        return false;
    }

    public bool isFromItem()
    {
        return ItemModel.isBuildingFromItem(buildingModel.TID);
    }

    public void setHPBar()
    {
        _hpBar = GetComponentInChildren<HPBar>();
        if (_hpBar != null)
        {
            _hpBar.setHpBarBehavior(new GeneralHpBarBehaviour());
        }
    }

    protected override void takeHitPoints(int val)
    {
        // Damage is ignored once the building is no longer alive.
        if (!isAlive())
        {
            return;
        }

        base.takeHitPoints(val);

        if (_hpBar != null && buildingModel.Hitpoints > 0)
        {
            // The bar shows remaining health as an integer percent; for example, 350 of 1000 gives
            // 35. The model check above avoids dividing by zero.
            _hpBar.setValue(hitPoints * 100 / buildingModel.Hitpoints);
            _hpBar.show();
        }

        onBuildingTakeHitPoints(this);

        if (hitPoints <= 0)
        {
            onDestroyed();
        }
    }

    /// <summary>
    /// Marks the building dead, hides its bar, switches to the destroyed graphic, plays the model's
    /// destroy effect and then calls onBuildingDestroyed.
    /// </summary>
    protected virtual void onDestroyed()
    {
        state = Status.dead;

        if (_hpBar != null)
        {
            _hpBar.hide();
        }

        BuildingGraphic graphic = GetComponentInChildren<BuildingGraphic>();
        if (graphic != null)
        {
            graphic.setDestroyedGraphic();
        }

        battleMap.addEffectAndPlay(buildingModel.DestroyEffect);

        onBuildingDestroyed(this);
    }
}
