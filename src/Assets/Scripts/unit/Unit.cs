using UnityEngine;

public class Unit : BattleMapGameEntity
{
    /// <summary>
    /// Animation names are looked up as the unit name, an underscore and one of these; index 0 is
    /// the default shown after loading.
    /// </summary>
    private static readonly string[] ANIMATIONS = { "idle", "walk", "attack" };
    /// <summary>
    /// Length of the GoalWait set after a failed goal or path request; think() decides nothing
    /// while it runs.
    /// </summary>
    private const float WAIT_AFTER_FAILING_SEC = 1f;

    public UnitModel unitModel;
    /// <summary>
    /// null outside attack or replay scenes; set in initCombat.
    /// </summary>
    public CombatRangeBehavior convatRangeBehavior;

    private UnitAnimatorSystem _unitAnimSys;
    private HPBar _hpBar;
    private SpriteRenderer _spriteRenderer;
    /// <summary>
    /// The building the unit belongs to; returnToBuilding and die act only when it is a
    /// DefenseArmy.
    /// </summary>
    private Building _buildingAssociated;
    private bool _arrivedAtArmyCamp;
    /// <summary>
    /// When true, update stops after the animation step; set on arriving at the building and
    /// cleared by Msg_DefenseArmyGiveMeTargetToAttack.
    /// </summary>
    private bool _static;
    /// <summary>
    /// True while the unit is in the spatial hash grid; it guards adding and removing so each
    /// happens once.
    /// </summary>
    private bool _spawned;

    private PathPlanner _pathPlanner;
    private UnitSensorMemory _sensorMem;
    private UnitTargetingSystem _targSys;
    private WeaponSystem _weaponSys;
    private SteeringBehavior2 _steering;
    private Goal _goal;
    private Vector2 _velocity;
    /// <summary>
    /// Set while a target path search is pending, so think() does not start another one.
    /// </summary>
    private bool _searchingTarget;
    /// <summary>
    /// Set while walking back to the defense army; when the goal ends, the unit arrives instead of
    /// waiting.
    /// </summary>
    private bool _returningToBuilding;
    /// <summary>
    /// Set while a path search to a trigger area is pending; endGoal clears it.
    /// </summary>
    private bool _movingToArea;
    private Unit _transformedFrom;
    /// <summary>
    /// -1 means no tactical point is claimed; with _tacticalPointIndx it names the point to free.
    /// </summary>
    private int _tacticalTargetID = -1;
    private int _tacticalPointIndx;

    public virtual bool init(BattleMap world, UnitModel unitModel, Team team, int id)
    {
        init(id, world);
        this.unitModel = unitModel;
        this.team = team;
        cellsCollW = unitModel.Width;
        cellsCollH = unitModel.Height;
        hitPoints = unitModel.Hitpoints;
        // The bounding radius follows the larger side: a 2×3 unit gets 3 * HALF_TILE_SIZE_X.
        boundingRadius = Mathf.Max(unitModel.Width, unitModel.Height) * Constants.HALF_TILE_SIZE_X;
        _spawned = false;
        _static = false;
        _buildingAssociated = null;
        _transformedFrom = null;

        Transform spriteTransform = myTransform.Find("Sprite");
        _spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();
        loadAnimations(spriteTransform);

        // The HP bar is optional; all later uses check for null.
        _hpBar = GetComponentInChildren<HPBar>();
        if (_hpBar != null)
        {
            _hpBar.setHpBarBehavior(new GeneralHpBarBehaviour());
            _hpBar.reset();
        }

        // Combat parts from a previous use are released before any new ones are built, so a reused
        // unit starts clean.
        releaseCombat();
        if (Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            initCombat();
        }
        return true;
    }

    /// <summary>
    /// The MeleeCombatRange text picks the combat parts: "Range" gives the archer range with
    /// range-based search policies using AttackRange, "Big" the big melee range, and any other
    /// value the small melee range.
    /// </summary>
    private void initCombat()
    {
        switch (unitModel.MeleeCombatRange)
        {
            case "Range":
                convatRangeBehavior = new ArcherCombatRange(battleMap, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange, 0);
                _pathPlanner = new PathPlanner(this, new RangeUnitSearchTerminationPolices(this, unitModel.AttackRange));
                break;
            case "Big":
                convatRangeBehavior = new BigMeleeCombatRange(battleMap, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange);
                _pathPlanner = new PathPlanner(this, new MeleeUnitSearchTerminationPolices(this));
                break;
            default:
                convatRangeBehavior = new SmallMeleeCombatRange(battleMap, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange);
                _pathPlanner = new PathPlanner(this, new MeleeUnitSearchTerminationPolices(this));
                break;
        }
        _sensorMem = new UnitSensorMemory(this, convatRangeBehavior);
        _targSys = new UnitTargetingSystem(this);
        // A reaction time of 0 lets the unit shoot as soon as its target is attackable.
        _weaponSys = new WeaponSystem(this, 0.0, 1.0, 0.0, new UnitWeapon(this));
        // The steering object comes from a pool and is bound to this unit by init; releaseCombat
        // returns it.
        _steering = PoolSystem.steeringBehPool.newObject();
        _steering.init(this);
        _velocity = Vector2.zero;
        _searchingTarget = false;
        _returningToBuilding = false;
    }

    private void releaseCombat()
    {
        // endGoal runs first, while the path planner and targeting system still exist, since it
        // cancels the search and may clear the target.
        endGoal();
        if (_sensorMem != null)
        {
            _sensorMem.finalize();
        }
        if (_targSys != null)
        {
            _targSys.finalize();
        }
        if (_steering != null)
        {
            // The owner is cleared before the steering object goes back to the pool.
            _steering.init(null);
            PoolSystem.steeringBehPool.free(_steering);
        }
        releaseTacticalPosition();
        convatRangeBehavior = null;
        _pathPlanner = null;
        _sensorMem = null;
        _targSys = null;
        _weaponSys = null;
        _steering = null;
        _velocity = Vector2.zero;
        _searchingTarget = false;
        _returningToBuilding = false;
    }

    private void loadAnimations(Transform spriteTransform)
    {
        SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(unitModel.ExportNameBase);
        _unitAnimSys = new UnitAnimatorSystem(spriteTransform);
        _unitAnimSys.init(this);
        _unitAnimSys.setTransform(spriteTransform);
        _unitAnimSys.setSpeed(1f);
        animSys = _unitAnimSys;

        bool loaded = false;
        for (int i = 0; i < ANIMATIONS.Length; i++)
        {
            AnimationModel anim = BaseModel<AnimationModel>.findByProperty("Name", unitModel.Name + "_" + ANIMATIONS[i]);
            if (anim == null)
            {
                continue;
            }
            string level = "_lvl" + unitModel.Level;
            // North-east reuses the north frames and south-east the south frames; with level 2 the
            // north name ends in "_n_lvl2".
            _unitAnimSys.loadAnimation(anim.ExportName + "_n" + level, ANIMATIONS[i], Utils.Orientation.Or_N, spriteInfo, 8);
            _unitAnimSys.loadAnimation(anim.ExportName + "_n" + level, ANIMATIONS[i], Utils.Orientation.Or_NE, spriteInfo, 8);
            _unitAnimSys.loadAnimation(anim.ExportName + "_e" + level, ANIMATIONS[i], Utils.Orientation.Or_E, spriteInfo, 8);
            _unitAnimSys.loadAnimation(anim.ExportName + "_s" + level, ANIMATIONS[i], Utils.Orientation.Or_SE, spriteInfo, 8);
            _unitAnimSys.loadAnimation(anim.ExportName + "_s" + level, ANIMATIONS[i], Utils.Orientation.Or_S, spriteInfo, 8);
            // loaded becomes true only when the idle animation was found, and only then is a
            // default animation set.
            loaded |= i == 0;
        }

        if (loaded)
        {
            // Starts on the first idle frame facing east.
            _unitAnimSys.setAnim(ANIMATIONS[0], Utils.Orientation.Or_E, 0);
            _unitAnimSys.updateNow();
        }
    }

    public override ICommonModel getCommonModel()
    {
        return unitModel;
    }

    public UnitAnimatorSystem getAnimSys()
    {
        return _unitAnimSys;
    }

    public TeamAction getTeamAction()
    {
        return team.getTeamAction();
    }

    public PathPlanner getPathPlanner()
    {
        return _pathPlanner;
    }

    public override SensorMemory getSensorMem()
    {
        return _sensorMem;
    }

    public override TargetingSystem getTargetSys()
    {
        return _targSys;
    }

    public override WeaponSystem getWeaponSys()
    {
        return _weaponSys;
    }

    #region map
    public void spawn(Point spawnCell)
    {
        setCell(spawnCell);
        // Cell and position are set before putOnMap, so the spatial grid receives the unit at its
        // spawn place.
        updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);

        onUnitPreSpawn(this);
        putOnMap();
        onUnitPostSpawn(this);
    }

    private void putOnMap()
    {
        // The grid gets the unit only when it is not already in it; reverseTransform relies on
        // this after clearCell has taken it out.
        if (!_spawned)
        {
            battleMap.getSpatialHashGrid().addUnit(this);
        }
        _spawned = true;
        state = Status.alive;
        gameObject.SetActive(true);
        _unitAnimSys.setAllowUpdate(true);
    }

    public bool isSpawning()
    {
        return !_spawned;
    }

    public override void updatePosFromCell(GridSpace gridSpace)
    {
        base.updatePosFromCell(gridSpace);
        // The order is x - y + 160, so cell (10,4) gets 166.
        _spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, 160);
        // Before spawning the unit is not in the grid, so there is nothing to update there.
        if (_spawned)
        {
            battleMap.getSpatialHashGrid().updateUnit(this);
        }
    }

    public void clearCell()
    {
        if (_spawned)
        {
            battleMap.getSpatialHashGrid().removeUnit(this);
            _spawned = false;
        }
        // (-1,-1) marks the unit as off the map.
        cell = new Point(-1, -1);
    }

    public void becomeStatic(bool isStatic)
    {
        _static = isStatic;
    }

    #region movement
    public Vector2 getVelocity()
    {
        return _velocity;
    }

    public float getMaxSpeed()
    {
        return unitModel.Speed;
    }

    public void walkTowards(Vector2 destination)
    {
        setAnimAndOr("walk", getOrientation(getPos(), destination));
    }

    public bool moveTowards(Vector2 destination, float dt)
    {
        Vector2 pos = getPos();
        float step = getMaxSpeed() * dt;
        // Within one step of the destination the unit snaps onto it and reports arrival. With
        // speed 2 and dt 0.5 the step is 1, so a destination 0.8 away is reached now.
        if ((destination - pos).sqrMagnitude <= step * step)
        {
            _velocity = Vector2.zero;
            moveTo(destination);
            return true;
        }

        _steering.setTarget(destination);
        _steering.seekOn();
        // Otherwise steering gives a velocity of max speed toward the destination, applied for dt.
        _velocity = _steering.calculate();
        moveTo(pos + _velocity * dt);
        return false;
    }

    public void stop()
    {
        _velocity = Vector2.zero;
        // Steering exists only while combat parts do.
        if (_steering != null)
        {
            _steering.seekOff();
        }
        setAnimAndOr("idle", _unitAnimSys.orientation);
    }

    private void moveTo(Vector2 pos)
    {
        setPos(pos);
        updateCenter();
        // The cell comes from the new world position, and the sorting order is recomputed only
        // when the cell changes.
        Point newCell = pos.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        if (newCell != cell)
        {
            cell = newCell;
            _spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, 160);
        }
        battleMap.getSpatialHashGrid().updateUnit(this);
    }
    #endregion

    public void setAnimAndOr(string animName, Utils.Orientation orientation)
    {
        _unitAnimSys.setAnim(animName, orientation, 0);
    }

    public static Utils.Orientation getOrientation(Vector2 from, Vector2 to)
    {
        Vector2 dir = to - from;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // The angle is brought into 0 to 360 so the sector count below is never negative.
        if (angle < 0)
        {
            angle += 360f;
        }
        // Sectors of 45 degrees centred on each direction: 30 degrees gives floor(52.5/45) = 1,
        // north-east; -10 becomes 350, floor(372.5/45) = 8, and 8 % 8 = 0, east. A zero vector
        // gives angle 0, east.
        int sector = Mathf.FloorToInt((angle + 22.5f) / 45f) % 8;
        switch (sector)
        {
            case 0: return Utils.Orientation.Or_E;
            case 1: return Utils.Orientation.Or_NE;
            case 2: return Utils.Orientation.Or_N;
            case 3: return Utils.Orientation.Or_NW;
            case 4: return Utils.Orientation.Or_W;
            case 5: return Utils.Orientation.Or_SW;
            case 6: return Utils.Orientation.Or_S;
            default: return Utils.Orientation.Or_SE;
        }
    }
    #endregion

    #region village
    public Building getBuildingAssociated()
    {
        return _buildingAssociated;
    }

    public void setBuildingAssociated(Building building)
    {
        _buildingAssociated = building;
    }

    public void setArrivedAtArmyCamp(bool arrived)
    {
        _arrivedAtArmyCamp = arrived;
    }
    #endregion

    #region life
    public void hideHpBar()
    {
        if (_hpBar != null)
        {
            _hpBar.hide();
        }
    }

    protected override void takeHitPoints(int val)
    {
        // Hits on a dead unit change nothing, so die runs only once.
        if (!isAlive())
        {
            return;
        }

        base.takeHitPoints(val);

        // The bar shows a whole percent: 37 hit points of 120 give 3700/120 = 30; a model with 0
        // hit points is skipped so nothing is divided by zero.
        if (_hpBar != null && unitModel.Hitpoints > 0)
        {
            _hpBar.setValue(hitPoints * 100 / unitModel.Hitpoints);
            _hpBar.show();
        }

        if (hitPoints <= 0)
        {
            die();
        }
    }

    public override void destroy()
    {
        base.destroy();
        // Combat parts are released before the unit leaves the spatial grid.
        releaseCombat();
        if (_spawned)
        {
            battleMap.getSpatialHashGrid().removeUnit(this);
            _spawned = false;
        }
    }

    protected virtual void die()
    {
        if (_transformedFrom != null)
        {
            _transformedFrom.die();
        }
        state = Status.dead;
        hideHpBar();
        battleMap.addEffectAndPlay(unitModel.DieEffect);
        onUnitDied(this);
        DefenseArmy defenseArmy = _buildingAssociated as DefenseArmy;
        if (defenseArmy != null)
        {
            defenseArmy.removeUnit(this);
        }
        // Other units are told so they drop this one from memory, goals and targets.
        battleMap.notifyAllUnitsOfUnitRemoval(this);
        team.removeUnitAtGamePlay(this, true);
    }
    #endregion

    #region combat
    public bool canAttack(BattleMapGameEntity target)
    {
        // Only valid once combat parts exist, since the range behavior is null otherwise.
        return convatRangeBehavior.isTargetAttackable(this, target);
    }

    public void playAttack(Vector2 targetPos)
    {
        setAnimAndOr("attack", getOrientation(getPos(), targetPos));
    }

    public bool claimTacticalPosition(BattleMapGameEntity target, out Point position)
    {
        // Any earlier claim is freed first, so a unit holds at most one tactical point.
        releaseTacticalPosition();
        // With no point available, position stays the unit's own cell and false is returned.
        position = cell;
        PointMetadata point = convatRangeBehavior.getTacticalPosition(this, target, Side.all_sides);
        if (point == null)
        {
            return false;
        }

        // The point's normalizedIndx is an offset added to the target's anchor index, the blocking
        // pivot for a building or the cell for a unit, and the sum becomes the claimed cell.
        Point targetPos = target is Building ? ((Building)target).getBlockingPivotCell() : target.cell;
        GridExtensions.indxToCell(ref position, point.normalizedIndx + targetPos.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE), Constants.BATTLE_MAP_GRID_SPACE);

        // The point is marked claimed and remembered, so releaseTacticalPosition can mark it empty
        // again.
        battleMap.getTPS().getPointProperties(target.getID(), point.normalizedIndx).state = PointProperties.STATE_CLAIMED;
        _tacticalTargetID = target.getID();
        _tacticalPointIndx = point.normalizedIndx;
        return true;
    }

    public void releaseTacticalPosition()
    {
        if (_tacticalTargetID == -1)
        {
            return;
        }
        battleMap.getTPS().getPointProperties(_tacticalTargetID, _tacticalPointIndx).state = PointProperties.STATE_EMPTY;
        _tacticalTargetID = -1;
    }

    public override void update(float dt)
    {
        if (!_spawned || !isAlive())
        {
            return;
        }
        // Animations run even for static units and outside combat.
        _unitAnimSys.update(dt);

        if (_sensorMem == null || _static)
        {
            return;
        }

        // Vision runs before targeting so the targeting system reads this update's memory, and
        // think() may set a goal that is processed in the same update.
        _sensorMem.updateVision();
        _targSys.update();
        think();

        if (_goal != null)
        {
            Goal.Status goalStatus = _goal.process(dt);
            // On completion or failure the goal is ended; a unit walking home arrives, and any
            // other failure leads to a wait.
            if (goalStatus == Goal.Status.completed || goalStatus == Goal.Status.failed)
            {
                endGoal();
                if (_returningToBuilding)
                {
                    arriveAtBuilding();
                }
                else if (goalStatus == Goal.Status.failed)
                {
                    setGoal(PoolSystem.GoalWaitPool.newObject().init(this, WAIT_AFTER_FAILING_SEC));
                }
            }
        }
    }

    private void think()
    {
        // Units without damage never choose goals, and none are chosen while waiting.
        if (unitModel.Damage <= 0 || _goal is GoalWait)
        {
            return;
        }

        Unit unitTarget = _targSys.getTarget() as Unit;
        if (unitTarget != null)
        {
            // A unit target takes over from any other goal, but a goal already aimed at that unit
            // is kept.
            if (_goal == null || _goal.getTarget() != unitTarget)
            {
                _returningToBuilding = false;
                setGoal(PoolSystem.GAttackTargetPool.newObject().init(this, unitTarget, null));
            }
            return;
        }
        // Nothing new starts while a goal runs or a path request is pending.
        if (_goal != null || _searchingTarget || _returningToBuilding || _movingToArea)
        {
            return;
        }

        if (getTeamAction() == TeamAction.attack)
        {
            // false means the request could not start, since the unit stands outside the limits,
            // so the unit waits before trying again.
            _searchingTarget = _pathPlanner.requestPathToTarget();
            if (!_searchingTarget)
            {
                setGoal(PoolSystem.GoalWaitPool.newObject().init(this, WAIT_AFTER_FAILING_SEC));
            }
        }
        else
        {
            returnToBuilding();
        }
    }

    private void setGoal(Goal goal)
    {
        // Ending the old goal also cancels any pending path search and clears the search and
        // move-to-area flags.
        endGoal();
        _goal = goal;
    }

    private void endGoal()
    {
        if (_pathPlanner != null)
        {
            _pathPlanner.cancelSearch();
        }
        _searchingTarget = false;
        _movingToArea = false;

        if (_goal == null)
        {
            return;
        }
        Goal goal = _goal;
        // The goal is detached before terminate and free, so any call back during them sees no
        // goal.
        _goal = null;
        goal.terminate();
        goal.free();
        // Building targets are cleared so the next path search picks one again; unit targets are
        // kept.
        if (_targSys.getTarget() != null && !(_targSys.getTarget() is Unit))
        {
            _targSys.clearTarget();
        }
    }

    private void returnToBuilding()
    {
        DefenseArmy defenseArmy = _buildingAssociated as DefenseArmy;
        if (defenseArmy == null)
        {
            return;
        }
        _returningToBuilding = true;
        Point home = defenseArmy.getDefenceArmyCell(getID());
        // A unit already home, or one whose path request cannot start, arrives at once.
        if (cell == home || !_pathPlanner.requestPathToPosition(home))
        {
            arriveAtBuilding();
        }
    }

    private void arriveAtBuilding()
    {
        _returningToBuilding = false;
        endGoal();
        stop();
        // Arriving makes the unit static and tells its building with the unit as extra info.
        becomeStatic(true);
        Singleton<MessageDispatcher>.Instance.DispatchMsg(0, getID(), _buildingAssociated.getID(), MessageType.Msg_UnitArrivedAtBuilding, this);
    }

    public override bool handleMessage(Telegram msg)
    {
        // The base entity handles messages first, then the current goal, and only then the cases
        // below.
        if (base.handleMessage(msg))
        {
            return true;
        }
        if (_goal != null && _goal.handleMessage(msg))
        {
            return true;
        }

        switch (msg.msg)
        {
            case MessageType.Msg_PathReady:
                if (_searchingTarget)
                {
                    _searchingTarget = false;
                    // The path search put the building found as extra info; the attack goal starts
                    // with the ready path.
                    Building building = (Building)msg.extraInfo;
                    setGoal(PoolSystem.GAttackTargetPool.newObject().init(this, building, _pathPlanner.getPath()));
                }
                else if (_returningToBuilding || _movingToArea)
                {
                    // A walk home or to an area follows the path with a path-following goal.
                    setGoal(PoolSystem.GFPathCheckAttackPool.newObject().init(this, _pathPlanner.getPath(), null));
                }
                return true;

            case MessageType.Msg_NoPathAvailable:
                // A target search without a path waits, and a unit walking home arrives where it
                // is.
                _movingToArea = false;
                if (_searchingTarget)
                {
                    _searchingTarget = false;
                    setGoal(PoolSystem.GoalWaitPool.newObject().init(this, WAIT_AFTER_FAILING_SEC));
                }
                else if (_returningToBuilding)
                {
                    arriveAtBuilding();
                }
                return true;

            case MessageType.Msg_PathHasBeenCancelled:
                // PathManager.reset cancelled the search, so every pending flag is dropped and
                // think() starts over.
                _searchingTarget = false;
                _returningToBuilding = false;
                _movingToArea = false;
                return true;

            case MessageType.Msg_AffectedByABTrigger:
                // A trigger sends the unit straight at the building given, with no path.
                setGoal(PoolSystem.GAttackTargetPool.newObject().init(this, (Building)msg.extraInfo, null));
                return true;

            case MessageType.Msg_AffectedByMoveToAreaTrigger:
                endGoal();
                // The flag is set only if the request could start; otherwise think() may choose
                // again on the next update.
                _movingToArea = _pathPlanner.requestPathToPosition((Point)msg.extraInfo);
                return true;

            case MessageType.Msg_TransformTo:
                transformTo((IUnitTransform)msg.extraInfo);
                return true;

            case MessageType.Msg_ReverseTransform:
                reverseTransform();
                return true;

            case MessageType.Msg_UnitRemoved:
                {
                    BattleMapGameEntity removed = (BattleMapGameEntity)msg.extraInfo;
                    // The removed entity is forgotten and dropped as goal target and as target.
                    _sensorMem.removeEntityFromMemory(removed);
                    if (_goal != null && _goal.getTarget() == removed)
                    {
                        endGoal();
                    }
                    if (_targSys.getTarget() == removed)
                    {
                        _targSys.clearTarget();
                    }
                }
                return true;

            case MessageType.Msg_YouKillMe:
                if (_targSys.getTarget() == msg.extraInfo)
                {
                    _targSys.clearTarget();
                }
                return true;

            case MessageType.Msg_IAttackYou:
                {
                    Unit attacker = msg.extraInfo as Unit;
                    // The unit turns on an enemy unit that attacks it only if it is not already
                    // after a unit, and sends no message back.
                    if (attacker != null && attacker.team != team && !(_targSys.getTarget() is Unit))
                    {
                        _targSys.setTarget(attacker, false);
                    }
                }
                return true;

            case MessageType.Msg_WallDestroyed:
                {
                    // a new way may be open: the units breaking another wall search again
                    Building target = _goal != null ? _goal.getTarget() as Building : null;
                    if (target != null && target.isWall && target != msg.extraInfo)
                    {
                        endGoal();
                    }
                }
                return true;

            case MessageType.Msg_AssociateWithDefenseArmy:
                setBuildingAssociated((Building)msg.extraInfo);
                return true;

            case MessageType.Msg_DefenseArmyGiveMeTargetToAttack:
                // The unit leaves its static state and takes the given target; think() builds the
                // goal on the next update.
                becomeStatic(false);
                _returningToBuilding = false;
                endGoal();
                _targSys.setTarget((BattleMapGameEntity)msg.extraInfo, false);
                return true;

            case MessageType.Msg_DefenceArmyMoved:
                return true;
        }
        return false;
    }
    #endregion

    #region transformation
    // the new unit stands in for this one until Msg_ReverseTransform; if it dies, this one dies
    private void transformTo(IUnitTransform transform)
    {
        if (!_spawned || !isAlive() || _transformedFrom != null)
        {
            return;
        }
        UnitModel model = BaseModel<UnitModel>.FindByName(transform.getUnitName(), transform.getUnitLevel());
        Unit transformed = battleMap.fillSquad(AdminID.getNextValidID(), model, team);
        transformed._transformedFrom = this;
        transformed.spawn(cell);
        replaceBy(transformed);
        Singleton<MessageDispatcher>.Instance.DispatchMsg(transform.getTransfDuration(), getID(), transformed.getID(), MessageType.Msg_ReverseTransform);
    }

    private void reverseTransform()
    {
        if (_transformedFrom == null || !isAlive())
        {
            return;
        }
        Unit original = _transformedFrom;
        _transformedFrom = null;
        original.setCell(cell);
        original.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        original.putOnMap();
        replaceBy(original);
        team.removeUnitAtGamePlay(this, true);
    }

    private void replaceBy(Unit other)
    {
        // Opposing buildings are told which unit now stands in for this one.
        Team opponents = team == battleMap.getAttackerTeam() ? battleMap.getDefenderTeam() : battleMap.getAttackerTeam();
        foreach (Building building in opponents.getBuildings())
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0, getID(), building.getID(), MessageType.Msg_IveBeenTransformed, other);
        }
        battleMap.notifyAllUnitsOfUnitRemoval(this);
        // The goal ends and the unit leaves the grid and is deactivated, but stays a member of its
        // team.
        endGoal();
        clearCell();
        gameObject.SetActive(false);
    }
    #endregion

    #region replay
    public void SaveState(GarnoVik.Replay.GarnovikTMemoryStream memStream)
    {
        // Writes ID, model name, cell x, cell y and hit points in that order; AssertState checks
        // the same values in the same order.
        memStream.WriteInt(getID());
        memStream.WriteString(unitModel.Name);
        memStream.WriteInt(cell.x);
        memStream.WriteInt(cell.y);
        memStream.WriteInt(hitPoints);
    }

    public void AssertState(GarnoVik.Replay.GarnovikTMemoryStream memStream)
    {
        memStream.LogAssertValue(getID(), "Unit::id", GarnoVik.Replay.MediaReplay.sb);
        memStream.LogAssertValue(unitModel.Name, "Unit::name", GarnoVik.Replay.MediaReplay.sb);
        memStream.LogAssertValue(cell.x, "Unit::cell.x", GarnoVik.Replay.MediaReplay.sb);
        memStream.LogAssertValue(cell.y, "Unit::cell.y", GarnoVik.Replay.MediaReplay.sb);
        memStream.LogAssertValue(hitPoints, "Unit::hitPoints", GarnoVik.Replay.MediaReplay.sb);
    }
    #endregion
}
