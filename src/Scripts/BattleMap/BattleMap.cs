/*
 * Runs the battle scene as one Unity component. It owns the map, the attacker and defender teams,
 * path searching, the spatial grid, and the lists of projectiles, spells, traps, environment
 * entities and floating numbers, all built through factories bound to pooled child transforms.
 * Awake builds everything with the component disabled; the battle scene load event enables it, and
 * onGameOpen sets sceneMode and the attack manager that Update relies on. Each Update steps
 * recording or replay, the batch updater, the attack-only systems, both teams, a dt-scaled budget
 * of path searches and the floating numbers, in that order. Creation and removal requests keep the
 * map's blocking, the team lists and the EntityManager registry in step, onGameClose tears it all
 * down, and SaveState and AssertState write and check a replay snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;
using GarnoVik.Replay;
using Ent = EntityProcessor.EntityState;


/// <summary>
/// Other code, including this class's own snapshot methods, reaches it through
/// Singleton&lt;BattleMap&gt;.Instance. The ITMemoryStream methods are SaveState, RestoreState and
/// AssertState.
/// </summary>
public class BattleMap : Singleton<BattleMap>, ITMemoryStream
{
    private bool fixedTimeStep = true;
    /// <summary>
    /// Used only as the starting capacity of the projectile and floating-number lists; the step
    /// length itself is set to 0.1 in Awake, one tenth of a second.
    /// </summary>
    private const int fixedUpdatesPerSecond = 10;

    /// <summary>
    /// Starts true so nothing is simulated before init runs; Awake calls init, which clears it.
    /// While it is true, Update returns at once. pause() does not touch it and disables the
    /// component instead.
    /// </summary>
    public bool bPaused = true;
    /// <summary>
    /// Cap checked against unitsDebugCounter in tryToSpawnUnit. With the default 99999 the counter
    /// reaches 100000 after that many attempts, so attempt 100001 and later are refused until
    /// onGameClose resets the counter.
    /// </summary>
    public int totalSpawnUnitsDebug = 99999;

    public Map map;

    /// <summary>
    /// Created by initTeams as opponents of each other. Building and lookup methods below work on
    /// the defender team, and units deployed in battle go to the attacker team.
    /// </summary>
    private Team attackerTeam;
    private Team defenderTeam;

    private ArmyCampSelector armyCampSelector;
    private DefenseArmyCollection defenseArmyCollection;

    /// <summary>
    /// Live projectiles. updateProjectiles drops the dead ones, and the snapshot methods read this
    /// list through getProjectiles.
    /// </summary>
    private IList<Projectile> projectiles;
    private IList<Spell> spells;
    private IList<FloatingElement> damageFloatNumbers;
    private IList<EnvironmentEntity> environmentEntities;
    /// <summary>
    /// Filled by addTrap and by addEntity for trap TIDs; createTrap alone does not add to it.
    /// </summary>
    private IList<Trap> traps;
    public PathManager pathManager;
    private SpatialHashGrid spatialGrid;
    private TacticalPositionSystem TPSystem;

    private UnitFactory unitFactory;
    private ProjectileFactory projectileFactory;
    private BuildingFactory buildingFactory;
    private ComplementFactory complementFactory;
    private FloatingElementFactory floatingElementFactory;
    private EnvironmentFactory envFactory;
    private SpellFactory spellFactory;
    private TrapFactory trapFactory;
    private EffectManager effectManager;
    private ItemFactory itemFactory;

    public BuildingClassesCounter buildingClassesCounter;

    /// <summary>
    /// Looked up by name in Awake and left null if the scene has no such object. Spawning,
    /// addEnvEntity, onGameClose and recreateSpawnProtectionArea all dereference it.
    /// </summary>
    private SpawnProtectionArea spawnProtectionArea;

    private Regulator wallsDestroyedRegulator;
    private WallDestroyedSystem wallDestroyedSys;

    private BattleMapEditor battleMapEditor;

    public BattleMap()
    {

    }

    /// <summary>
    /// The map is created before initFactories and init because init calls map.init and the
    /// PathManager takes the map. init also clears bPaused. The component stays disabled until
    /// onBattleMapSceneWasLoaded turns it on.
    /// </summary>
    private void Awake()
    {
        // Keeps Update from running before the battle map scene has loaded.
        enabled = false;
        
        InputOutputString.init();

        armyCampSelector = new ArmyCampSelector();

        defenseArmyCollection = new DefenseArmyCollection();

        projectiles = new List<Projectile>(fixedUpdatesPerSecond);
        spells = new List<Spell>(5);
        traps = new List<Trap>(5);
        environmentEntities = new List<EnvironmentEntity>();

        damageFloatNumbers = new List<FloatingElement>(fixedUpdatesPerSecond);

        map = new Map(this);

        buildingClassesCounter = new BuildingClassesCounter();

        initFactories();

        init();

        var SpawnProtectionAreaGO = GameObject.Find("SpawnProtectionArea");
        if (SpawnProtectionAreaGO != null)
        {
            spawnProtectionArea = SpawnProtectionAreaGO.GetComponent<SpawnProtectionArea>();
        }

        // Cached before registerEvents; Update calls it every frame.
        battleBatchUpdate = Singleton<BattleBatchUpdate>.Instance;

        registerEvents();

        fixedDeltaTime = 0.1f;
    }

    /// <summary>
    /// Subscribes to scene and JSON load events. clearEvents undoes all of them except the
    /// disconnect handler, which onDisconnecting removes by itself.
    /// </summary>
    private void registerEvents()
    {
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += onMapSceneWasLoaded;
        Singleton<JSONManager>.Instance.OnMapWasLoaded += onJSONMapWasLoaded;
        Singleton<JSONManager>.Instance.OnUnitsWereLoaded += onUnitsWereLoaded;
        Singleton<JSONManager>.Instance.OnHeroEquipmentWereLoaded += onHeroEquipmentWereLoaded;
        // The client status is found by object name, so the scene must contain an object named
        // GarnoVikGameClientStatus with that component.
        GarnoVik.Game.GameClientStatus gameClientStatus = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GarnoVik.Game.GameClientStatus>();
        gameClientStatus.OnGameClientIsAboutToDisconnect += onDisconnecting;
    }

    /// <summary>
    /// Runs just before the client disconnects. It ends a running attack or replay through the
    /// battle controller, stops Update, then unsubscribes, so it reacts to one disconnect per
    /// registration.
    /// </summary>
    private void onDisconnecting()
    {
        if(Singleton<SceneManager>.Instance.isAttackOrReplay()){
            attackManager.getBattleController().endTheBattle();
        }   
        
        enabled = false;
        GameClientStatus gameClientStatus = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GameClientStatus>();
        gameClientStatus.OnGameClientIsAboutToDisconnect -= onDisconnecting;
    }

    private void clearEvents()
    {
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
        Singleton<JSONManager>.Instance.OnMapWasLoaded -= onJSONMapWasLoaded;
        Singleton<JSONManager>.Instance.OnUnitsWereLoaded -= onUnitsWereLoaded;
        Singleton<JSONManager>.Instance.OnHeroEquipmentWereLoaded -= onHeroEquipmentWereLoaded;
    }

    /// <summary>
    /// Resets the per-session systems: it unpauses, reinitializes the map, builds fresh teams and
    /// replaces the spatial grid, path manager, wall regulator and wall system. The PathManager
    /// takes both the map and the grid, so the grid is built before it.
    /// </summary>
    public void init()
    {
        bPaused = false;

        map.init();

        initTeams();

        spatialGrid = new SpatialHashGrid(44f, 29.474998f, 2.5F, new Vector2(0, 16.94f));
        pathManager = new PathManager(250, map, spatialGrid);
        wallsDestroyedRegulator = new Regulator(0, true);
        wallDestroyedSys = new WallDestroyedSystem(this);
    }

    /// <summary>
    /// Creates the tactical position system on the first call and clears it on later calls. getTPS
    /// calls this lazily, and fillSquad expects it to exist in attack and replay.
    /// </summary>
    public void initTPS()
    {
        if (TPSystem == null)
        {
            TPSystem = new TacticalPositionSystem(this);
        }
        else
        {
            TPSystem.clear();
        }
    }

    /// <summary>
    /// Rebuilds the spawn protection grid and its sprites once map data arrives, but only in
    /// attack, replay or scout mode.
    /// </summary>
    private void onJSONMapWasLoaded()
    {
        if (Singleton<SceneManager>.Instance.isAttackOrReplay() || Singleton<SceneManager>.Instance.isScout())
        {
            recreateSpawnProtectionArea();
        }
    }

    private void onMapSceneWasLoaded()
    {

    }

    /// <summary>
    /// Enables Update. When scouting, it records a scout quest action for the last visited big-map
    /// node. It switches path searching into attack/replay mode when that applies, and starts unit
    /// production only in the village.
    /// </summary>
    private void onBattleMapSceneWasLoaded()
    {
        enabled = true;

        if (Singleton<SceneManager>.Instance.isScout())
        {
            BigMapNodeInfo BGNInfo = Singleton<BigMap>.Instance.getLastVisitedNodeInfo();
            BigMapNodeModel model = BGNInfo.model;
            Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys().doAction(QuestContidion.ActionsE.scout, model.Name, 1);
        }

        pathManager.setAttackOrReplayMode(Singleton<SceneManager>.Instance.isAttackOrReplay());

        if (!Singleton<SceneManager>.Instance.isVillage())
        {
            return;
        }

        Singleton<UnitProductionManager>.Instance.startAllProductions();
    }

    private void onUnitsWereLoaded()
    {
    }

    private void onHeroEquipmentWereLoaded()
    {
    }

    /// <summary>
    /// Each pooled factory is bound to a child transform under SwapActive/Pools. ComplementFactory
    /// is created first because the unit and building factories take it.
    /// </summary>
    private void initFactories()
    {
        Transform parentTransform = transform;

        complementFactory = new ComplementFactory();
        unitFactory = new UnitFactory(this, complementFactory, parentTransform.Find("SwapActive/Pools/UnitsPool"));
        envFactory = new EnvironmentFactory(parentTransform.Find("SwapActive/Pools/EnvPool"));
        spellFactory = new SpellFactory(this, parentTransform.Find("SwapActive/Pools/SpellsPool"));
        trapFactory = new TrapFactory(this, parentTransform.Find("SwapActive/Pools/TrapsPool"));
        projectileFactory = new ProjectileFactory(this, parentTransform.Find("SwapActive/Pools/ProjectilesPool"));
        buildingFactory = new BuildingFactory(complementFactory, parentTransform.Find("SwapActive/Pools/BuildingsPool"));
        floatingElementFactory = new FloatingElementFactory(parentTransform.Find("SwapActive/Pools/FloatingElementPool"));
        effectManager = new EffectManager(this);
        itemFactory = new ItemFactory();
    }
 
    /// <summary>
    /// The boolean argument is true only for the defender team. setOpponent is called in both
    /// directions so each team can reach the other.
    /// </summary>
    private void initTeams()
    {
        attackerTeam = new Team(this, false);
        defenderTeam = new Team(this, true);

        attackerTeam.setOpponent(defenderTeam);
        defenderTeam.setOpponent(attackerTeam);
    }

    /// <summary>
    /// Lets both teams drop their references to a removed unit.
    /// </summary>
    public void notifyAllUnitsOfUnitRemoval(Unit unitRemoved)
    {
        attackerTeam.notifyTeamOfUnitRemoval(unitRemoved);
        defenderTeam.notifyTeamOfUnitRemoval(unitRemoved);
    }

    private float deltaTime;
    private float fixedDeltaTime;
    private EScene sceneMode = EScene.None;
    private AttackManager attackManager;
    private BattleBatchUpdate battleBatchUpdate;

    #region Update
    /// <summary>
    /// Runs one step of length dt, taken from the global time planner. In an attack the frame is
    /// recorded. In a replay the media replay may rewrite dt by reference before anything else uses
    /// it, so every later system steps by the replayed length. Attack and replay add the attack
    /// manager, projectiles, map triggers and, when the regulator is ready, wall destruction.
    /// Teams, path searches and floating numbers run in every mode.
    /// </summary>
    void Update()
    {
        if (bPaused)
            return;

        // sceneMode is set by onGameOpen; until then it is None and the attack-only block is
        // skipped.
        bool isAtkOrReplay = ((sceneMode == EScene.Attack) || (sceneMode == EScene.Replay));
        float dt = SingletonEntity<GlobalTimePlanner>.Instance.battleDt;

        // Nothing is recorded or replayed before the battle has started.
        if(BattleController.BATTLE_STARTED){
            if(sceneMode == EScene.Attack){
                Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder().recordFrame(dt);
            }
            
            if(sceneMode == EScene.Replay){
                Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaReplay().update(ref dt);
            }
        }       
        
        battleBatchUpdate.update(dt);

        if (isAtkOrReplay)
        {
            // attackManager exists only after onGameOpen in attack, scout or replay mode; of
            // those, only attack and replay reach this line.
            attackManager.update(dt);

            updateProjectiles(dt);

            // The trigger system gets defender units and buildings together with attacker units.
            map.updateGameTriggerSystem(defenderTeam.getUnits(), defenderTeam.getBuildings(), attackerTeam.getUnits(), dt);

            if (wallsDestroyedRegulator.isReady())
            {
                wallDestroyedSys.update();
            }
        }

        updateTeams(dt);
        // The search budget scales with the step. At dt 0.1, 15625 * 0.1 = 1562.5, which floors to
        // 1562 searches; a dt of zero allows none.
        int maxSimulatedPathSearchesPerUpdate = 15625;
        int maxPathSearchesPerDt = Mathf.FloorToInt(maxSimulatedPathSearchesPerUpdate * dt);
        pathManager.updateSearches(maxPathSearchesPerDt);

        updateDamageFloatingNumbers(dt);
    }

    /// <summary>
    /// Only disables the component; bPaused keeps its value, and onBattleMapSceneWasLoaded turns
    /// the component back on.
    /// </summary>
    public void pause()
    {
        enabled = false;
    }

    #region private

    private void updateTeams(float dt)
    {
        attackerTeam.update(dt);
        defenderTeam.update(dt);
    }

    /// <summary>
    /// Removes dead projectiles in place while iterating. On a removal, i stays put and num
    /// shrinks, so the element that moved into slot i is visited next. With three projectiles and
    /// index 1 dead, index 1 is removed, num drops to 2, and the former index 2 is updated next.
    /// Dead projectiles are freed to PoolSystem.arrowProjectile.
    /// </summary>
    private void updateProjectiles(float dt)
    {
        int i = 0;
        for (int num = projectiles.Count; i < num;)
        {
            if (projectiles[i].isDead())
            {
                Projectile proj = projectiles[i];
                projectiles.RemoveAt(i);
                PoolSystem.arrowProjectile.free(proj.gameObject);
                --num;
                continue;
            }

            projectiles[i].update(dt);
            i++;
        }
    }

    /// <summary>
    /// Uses the same in-place removal as updateProjectiles. A finished element is freed to the pool
    /// that matches its type; a type outside the three listed cases is taken off the list without
    /// being freed.
    /// </summary>
    void updateDamageFloatingNumbers(float dt)
    {
        int i = 0;
        for (int num = damageFloatNumbers.Count; i < num;)
        {
            if (damageFloatNumbers[i].done)
            {
                var element = damageFloatNumbers[i];
                damageFloatNumbers.RemoveAt(i);
                switch (element.type)
                {
                    case FloatingElementType.TEXT:
                        PoolSystem.floatingElementPrefabPool.free(element.gameObject);
                        break;

                    case FloatingElementType.CRITICAL_TEXT:
                        PoolSystem.criticalDamageFloatingNumberPrefabPool.free(element.gameObject);
                        break;

                    case FloatingElementType.IMAGE:
                        PoolSystem.imageFloatingElementPrefabPool.free(element.gameObject);
                        break;
                }

                --num;
                continue;
            }

            damageFloatNumbers[i].update(dt);
            i++;
        }
    }

    #endregion
    #endregion

    #region Units Sapwn
    //Debug
    int unitsDebugCounter = 0;
    /// <summary>
    /// Handles a deploy request at a grid cell. The debug counter counts every call, rejected ones
    /// included. Returns false when the cap is passed, when the selected item is not a unit, or
    /// when spawn constraints fail. Returns true without spawning when the cell is not a valid
    /// spawn cell, and true after a spawn.
    /// </summary>
    public bool tryToSpawnUnit(Point cell)
    {
        if (unitsDebugCounter > totalSpawnUnitsDebug)
        {
            return false;
        }
        unitsDebugCounter++;

        AttackItems attackItems = attackManager.getAttackItems();

        if (!attackItems.isTypeOfSelectedItem(typeof(UnitItem)))
        {
            return false;
        }

        if (!GridExtensions.validSpawnCell(cell.x, cell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols,
            Constants.BATTLE_MAP_GRID_SPACE.numRows))
        {
            return true;
        }

        AttackItem attackItemSelected = attackItems.getItemSelected();

        bool ableToSpawn = ActionConstraints.checkCanSpawnUnitConstraints(this, spawnProtectionArea,
            attackItemSelected, cell.x, cell.y);
        if (!ableToSpawn)
        {
            return false;
        }

        UnitItem unitItemSelected = (UnitItem)attackItemSelected;

        TID unitTypeToSpawn = TID.TID_NONE;
        int queueAmount = 0;
        int intID = 0;

        // Fills the instance ID, type and queue amount by reference; only the ID is used to spawn.
        unitItemSelected.getInstanceInfo(ref intID, ref unitTypeToSpawn, ref queueAmount);

        var unit = spawnUnitInBattle(intID, cell);
        return true;
    }

    /// <summary>
    /// The first deploy starts the battle. The unit spawns on the attacker team, its deploy effect
    /// plays, the protection area turns transparent and the currently selected attack item is
    /// consumed, so a unit item must be selected when this is called.
    /// </summary>
    public Unit spawnUnitInBattle(int ID, Point cell)
    {
        if (!BattleController.BATTLE_STARTED)
        {
            attackManager.getBattleController().startTheBattle();
        }

        Unit newUnit = attackerTeam.spawnUnitInBattle(ID, cell);

        addEffectAndPlay(newUnit.unitModel.DeployEffect);

        spawnProtectionArea.paintTransparentAfterFirstSpawn();

        attackManager.getAttackItems().spawnSelectedItem();

        return newUnit;
    }

    /// <summary>
    /// Creates a unit on the attacker team without placing it on a cell, unlike spawnUnitInBattle.
    /// </summary>
    public Unit preSpawnUnitForBattle(UnitModel unitModel, int unitID)
    {
        return fillSquad(unitID, unitModel, attackerTeam);
    }
    #endregion

    #region Spells Spawn
    /// <summary>
    /// Unlike tryToSpawnUnit, an invalid cell returns false here. Once the constraints pass it
    /// returns true even if the item cannot spawn, in which case nothing is placed. Otherwise it
    /// starts the battle if needed, resolves the spell model from the item's TID and level, adds
    /// the spell and consumes the item.
    /// </summary>
    public bool tryToSpawnSpell(Point cell)
    {
        AttackItems attackItems = attackManager.getAttackItems();

        if (attackItems.isTypeOfSelectedItem(typeof(SpellItem)) == false)
        {
            return false;
        }

        if (!GridExtensions.validCell(cell.x, cell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols,
            Constants.BATTLE_MAP_GRID_SPACE.numRows))
        {
            return false;
        }

        AttackItem attackItemSelected = attackItems.getItemSelected();

        //apply validations
        bool ableTospawn = ActionConstraints.checkCanSpawnSpellConstraints(this, attackItemSelected, cell);
        if (!ableTospawn)
        {
            return false;
        }

        if (attackItemSelected.canSpawn())
        {
            if (!BattleController.BATTLE_STARTED)
            {
                attackManager.getBattleController().startTheBattle();
            }

            SpellModel model = BaseModel<SpellModel>.getByTID(attackItemSelected.getTID(), attackItemSelected.getLevel());

            addSpell(model, cell);
            attackItems.spawnSelectedItem();
        }

        return true;
    }

    /// <summary>
    /// A move-to-area or attack-building spell dropped on a building becomes a level 1
    /// attack-building spell aimed at that building. On empty ground, and for every other spell,
    /// the given model is created at the cell. Every created spell is tracked in spells.
    /// </summary>
    public void addSpell(SpellModel model, Point cell)
    {
        Spell newSpell = null;
        if (model.TID == TID.TID_SPELL_MOVE_TO_AREA || model.TID == TID.TID_SPELL_ATTACK_BUILDING)
        {
            Building bFound = getBuildingAtCell(cell);
            if (bFound != null)
            {
                model = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_ATTACK_BUILDING, 1);
                newSpell = spellFactory.createSpell(model, cell, false, bFound, 0);
            }
            else
            {
                newSpell = spellFactory.createSpell(model, cell, false);
            }
        }
        else
        {
            newSpell = spellFactory.createSpell(model, cell, false);
        }

        spells.Add(newSpell);
    }

    /// <summary>
    /// Builds a trap through the factory without tracking it; addTrap also lists it, so it is
    /// cleared along with the others.
    /// </summary>
    public Trap createTrap(TrapModel model, Point cell, Team team, int id, bool triggered = false)
    {
        var temp = trapFactory.createTrap(model, team, cell, id, triggered);

        return temp;
    }

    public Trap addTrap(TrapModel model, Point cell, Team team, int id, bool triggered = false)
    {
        Trap temp = createTrap(model, cell, team, id, triggered);
        traps.Add(temp);
        return temp;
    }
    #endregion

    #region Spell & Traps depending
    /// <summary>
    /// Adds up the ignored-building amounts of all undetectable-building spells in the list; with
    /// none, the result is 0.
    /// </summary>
    public int getBuildingIgnoredAmount()
    {
        int value = 0;
        for (int i = 0; i < spells.Count; i++)
        {
            if (spells[i].spellModel.TID == TID.TID_SPELL_UNDETECTABLE_BUILDING)
            {
                UndetectectableBuildingSpell spell = (UndetectectableBuildingSpell)spells[i];
                value += spell.getBuildingIgnoredAmount();
            }
        }
        return value;
    }

    /// <summary>
    /// Tells each undetectable-building spell to make its buildings detectable at once.
    /// </summary>
    public void makeAllBuildingsDetectable()
    {
        for (int i = 0; i < spells.Count; i++)
        {
            if (spells[i].spellModel.TID == TID.TID_SPELL_UNDETECTABLE_BUILDING)
            {
                UndetectectableBuildingSpell spell = (UndetectectableBuildingSpell)spells[i];
                spell.enableInmediateAllBuildings();
            }
        }
    }
    #endregion

    #region Complements
    /// <summary>
    /// Returns null without playing anything when the name is null or empty, or when the effect
    /// manager has not been created.
    /// </summary>
    public Effect addEffectAndPlay(string effectName, float duration = 0.0F, float posX = 0.0F, float posY = 0.0F,
        float debugDamageRad = 0, float angle=0)
    {
        if (string.IsNullOrEmpty(effectName))
        {
            return null;
        }

        if (effectManager != null)
        {
            Effect effect = effectManager.addEffectAndPlay(effectName, duration, posX, posY, debugDamageRad, angle);
            return effect;
        }
        return null;
    }

    public EffectManager getEffectManager()
    {
        return effectManager;
    }
    #endregion

    #region Skill upgrade
    public void processSpawnAbility(Point cell)
    {
    }
    #endregion

    #region Units / Squads
    /// <summary>
    /// Creates a unit, registers it with the EntityManager and adds it to the team, which must be
    /// non-null because addUnit is called on it. In attack or replay it also generates tactical
    /// point states through the TPSystem field directly, so initTPS or getTPS must have run first.
    /// The unit is not placed; createAndAddUnitToTeam spawns it at a cell afterwards.
    /// </summary>
    public Unit fillSquad(int unitID, UnitModel unitModel, Team team = null)
    {
        Unit unit = unitFactory.createUnit(unitModel, team, unitID);
        Singleton<EntityManager>.Instance.registerEntity(unit);
        team.addUnit(unit);

        if (Singleton<SceneManager>.Instance.isAttackOrReplay())
            TPSystem.generateUnitPointStates(unit);

        return unit;
    }

    public Unit createAndAddUnitToTeam(UnitModel unitModel, Point cell, Team team, int ID)
    {
        Unit unit = fillSquad(ID, unitModel, team);
        unit.spawn(cell);
        return unit;
    }
    #endregion

    #region Buildings
    /// <summary>
    /// Buildings made here always join the defender team; addEntity then blocks their footprint and
    /// registers them.
    /// </summary>
    public Building createAndAddBuilding(TID typeBuildingToAdd, int level, Point gridPosition, int id)
    {
        Building building = createBuilding(typeBuildingToAdd, level, gridPosition, defenderTeam, id);
        addEntity(building);
        return building;
    }

    /// <summary>
    /// Looks up the model by TID and level and builds the instance; it is neither blocked on the
    /// map nor added to a team.
    /// </summary>
    public Building createBuilding(TID TID, int lvl, Point cell, Team team, int id)
    {
        BuildingModel m = BaseModel<BuildingModel>.getByTID(TID, lvl);
        Building building = buildingFactory.createBuilding(this, m, team, cell, lvl, id);
        return building;
    }
    #endregion

    #region Entities
    /// <summary>
    /// Blocks the entity's footprint, then adds buildings to the defender team and traps to the
    /// trap list; other kinds are only blocked. An ID of -1 is replaced by the next ID from AdminID
    /// and then registered. An ID of -2 is kept and never registered with the EntityManager, though
    /// the entity stays blocked and listed.
    /// </summary>
    public void addEntity(BattleMapGameEntity entity)
    {
        map.blockFromCenter(entity, true);

        if (PathFinderExtensions.isAnyBuilding(entity.getCommonModel().getTID()))
        {
            defenderTeam.addBuilding((Building)entity);
        }
        else if (PathFinderExtensions.isAnyTrap(entity.getCommonModel().getTID()))
        {
            traps.Add((Trap)entity);
        }
        if (entity.getID() == -1)
        {
            entity.setID(AdminID.getNextValidID());
        }
        if (entity.getID() != -2 && entity.getID() != -1)
        {
            Singleton<EntityManager>.Instance.registerEntity(entity);
        }
    }

    /// <summary>
    /// Reverses addEntity's blocking and lowers the building class count for the entity's TID.
    /// </summary>
    public void unblockAndDecrementCount(BattleMapGameEntity entity)
    {
        map.unblockFromCenter(entity, true);
        buildingClassesCounter.checkAndRemove(entity.getCommonModel().getTID());
    }

    /// <summary>
    /// Buildings are removed through the defender team; traps and environment entities leave their
    /// lists and the EntityManager. The map is unblocked and the class count lowered only when
    /// removal succeeded. A kind that matches none of the three branches keeps removed true and is
    /// unblocked anyway.
    /// </summary>
    public void removeEntity(BattleMapGameEntity entity)
    {
        bool removed = true;
        if (PathFinderExtensions.isAnyBuilding(entity.getCommonModel().getTID()))
        {
            removed = defenderTeam.removeBuilding((Building)entity, true);
        }
        else if (PathFinderExtensions.isAnyTrap(entity.getCommonModel().getTID()))
        {
            removed = tryToDeleteTrap(entity as Trap);
            Singleton<EntityManager>.Instance.removeEntity(entity);
        }
        else if (PathFinderExtensions.isAnyEnvironment(entity.getCommonModel().getTID()))
        {
            removed = removeEnvEntityAndDestroy((EnvironmentEntity)entity);
            Singleton<EntityManager>.Instance.removeEntity(entity);
        }
        if (removed)
        {
            unblockAndDecrementCount(entity);
        }

       
    }
    #endregion

    #region Projectiles
    /// <summary>
    /// Looks up the projectile model by name. If none matches, it retries with the last character
    /// dropped, so a name with one extra trailing character resolves to the base model. The new
    /// projectile is tracked and stepped by updateProjectiles.
    /// </summary>
    public void addProjectile(string projectileName, BattleMapGameEntity shooter,
       int damage, int damageRadius,
       Vector2 target, bool showDamageFloatingNumberOnInpact, bool criticalHit)
    {
        ProjectileModel projModel = BaseModel<ProjectileModel>.findByProperty("Name", projectileName);
        if (projModel == null)
        {
            projModel = BaseModel<ProjectileModel>.findByProperty("Name", projectileName.Remove(projectileName.Length - 1));
        } 
        
        var proj = projectileFactory.createProjectile(projModel, shooter, damage,
            damageRadius, target, showDamageFloatingNumberOnInpact, criticalHit);
        projectiles.Add(proj);
    }

    /// <summary>
    /// Floating elements stay in damageFloatNumbers until done; updateDamageFloatingNumbers then
    /// returns them to their pool.
    /// </summary>
    public void addFloatingElement(FloatingElementInfo DFNI)
    {
        FloatingElement dfn =
            floatingElementFactory.createDamFloatNumber(DFNI);
        damageFloatNumbers.Add(dfn);
    }

    #endregion

    #region Item

    /// <summary>
    /// Creates an item with a caravan ID of 0 and puts it in no inventory.
    /// </summary>
    public Item createItem(int id, TID tid, int level = 1)
    {
        return itemFactory.createNewItem(id, 0, tid, level);
    }

    /// <summary>
    /// Also appends the item to the main player's inventory, passing makeSort through.
    /// </summary>
    public Item createItemAndAddInventory(int id, int fromCaravanID, TID tid, int level = 1, bool makeSort = true)
    {
        var nItem = itemFactory.createNewItem(id, fromCaravanID, tid, level);
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().addNewItemToList(nItem, makeSort);
        return nItem;
    }

    /// <summary>
    /// Puts the new item at slot pos in the main player's inventory instead of appending it.
    /// </summary>
    public Item createItemAtPosition(int id, int pos, TID tid, int level = 1, bool makeSort = true)
    {
        var nItem = itemFactory.createNewItem(id, 0, tid, level);
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().setItemAtPos(pos, nItem);
        return nItem;
    }
    #endregion

    #region Environment Entities
    /// <summary>
    /// Compares footprints in the hierarchical grid space: both cells are converted, and sizes are
    /// divided by 4 and reduced by 1. A query width of 8 gives 8/4 - 1 = 1; a width of 3 gives 0 -
    /// 1 = -1, which is clamped to 0. Returns true at the first overlapping environment entity.
    /// </summary>
    public bool isEnvEntityAtCell(Point cell, int collW, int collH)
    {
        Point cellTOH = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE,
                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

        int halfWidth = Mathf.Max(0, (collW / 4) - 1);
        int halfHeight = Mathf.Max(0, (collH / 4) - 1);

        for (int i = 0; i < environmentEntities.Count; i++)
        {
            Point EntCellTOH = GridExtensions.gridSpaceToGridSpace(environmentEntities[i].cell, Constants.BATTLE_MAP_GRID_SPACE,
                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

            int entCollW = (environmentEntities[i].envModel.Width / 4) - 1;
            int entCollH = (environmentEntities[i].envModel.Height / 4) - 1;

            if (TileUtils.cellGroupInCellGroupEqual(
                cellTOH.x, cellTOH.y,
                halfWidth, halfHeight,
                EntCellTOH.x, EntCellTOH.y,
                entCollW, entCollH))
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Buildings
    public bool isBuildingAtCell(Point cell)
    {
        return getBuildingAtCell(cell) != null;
    }

    /// <summary>
    /// Searches only defender buildings and returns the first whose footprint contains the cell.
    /// Returns null if the team has no list or nothing matches.
    /// </summary>
    public Building getBuildingAtCell(Point cell)
    {
        var uList = defenderTeam.getBuildings();
        if (uList == null)
            return null;

        for (int i = 0; i < uList.Count; i++)
        {
            var b = uList[i];
            if (TileUtils.cellInCellGroupEqual(
                cell.x, cell.y,
                b.cell.x, b.cell.y, b.buildingModel.Width-1, b.buildingModel.Height-1)) //Width-1,Height-1 because for now I ask so in full cells:(
            {
                return b;
            }
        }
        return null;
    }

    /// <summary>
    /// Tests a width by height area at cell for overlap with each defender building, reducing both
    /// extents by 1 as getBuildingAtCell does.
    /// </summary>
    public bool isBuildingAtCells(Point cell, int width, int height)
    {
        var uList = defenderTeam.getBuildings();
        if (uList == null)
            return false;

        for (int i = 0; i < uList.Count; i++)
        {
            var b = uList[i];
            if (TileUtils.cellGroupInCellGroupEqual(
                cell.x, cell.y,
                width-1, height-1, 
                b.cell.x, b.cell.y, 
                b.buildingModel.Width-1, b.buildingModel.Height-1))//Width-1,Height-1 because for now I ask so in full cells:(
            {
                return true;
            }
        }
        return false;
    }

    public int calculateLevelXP()
    {
        var bList = defenderTeam.getBuildings();
        int valueExp = 0;
        if (bList != null)
        {
        }

        var uList = defenderTeam.getUnits();
        if (uList != null)
        {
        }
        return valueExp;
    }
    #endregion

    #region Units
    public bool isUnitAtPos(Vector2 worldPos)
    {
        return getUnitAtPos(worldPos) != null;
    }

    /// <summary>
    /// Searches only defender units. A unit matches when the squared distance from its center is
    /// below its radius squared plus 0.1: with radius 1 and distance 1.04, 1.0816 &lt; 1.1, so it
    /// matches.
    /// </summary>
    public Unit getUnitAtPos(Vector2 worldPos)
    {
        var uList = defenderTeam.getUnits();
        if (uList == null)
            return null;

        for (int i = 0; i < uList.Count; i++)
        {
            var b = uList[i];
            if (Vector2Utils.distanceSq(b.getCenter(), worldPos) < b.getBoundingRadius() * b.getBoundingRadius() + 0.1f)
            {
                return b;
            }
        }
        return null;
    }

    #endregion

    #region Units
    /// <summary>
    /// Exact cell equality, checked against defender units only.
    /// </summary>
    public bool isUnitAtCell(Point cell)
    {
        var uList = defenderTeam.getUnits();
        if (uList == null)
            return false;

        for (int i = 0; i < uList.Count; i++)
        {
            var b = uList[i];
            if (b.cell == cell)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Env Entities
    /// <summary>
    /// An extra-protection spawn area entity does not block the map. Its cell, converted to the
    /// hierarchical grid, becomes permanent protection in both the spawn area and the map, and its
    /// object is hidden. Other entities block the map only if they are impassable and not
    /// dynamically blocking; dynamic ones are blocked later by blockForestEnvEntity. Every created
    /// entity is listed.
    /// </summary>
    public EnvironmentEntity addEnvEntity(Ent entityState, EnvironmentModel envModel, Point cell, int intID)
    {
        TID tid = envModel.TID;
        EnvironmentEntity env = envFactory.createEnvEntity(envModel, cell, this, intID, entityState);
        if (tid == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA)
        {
            Point invPos = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE,
                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            spawnProtectionArea.addPermanentProtection(invPos);
            map.addExtraProtectionSpawnArea(invPos);
            env.gameObject.SetActive(false);
        }
        else if (!envModel.Passable && !envModel.DynamicBlocking)
        {
            map.blockFromCenter(env, false);
        }
        environmentEntities.Add(env);
        return env;
    }

    /// <summary>
    /// Applies the new visual state; a dynamically blocking entity then has its blocking rebuilt
    /// for that state.
    /// </summary>
    public void changeEntityState(Ent newState, EnvironmentEntity envEntity)
    {
        envFactory.changeEntityState(envEntity, newState);
        if (envEntity.envModel.DynamicBlocking)//Do not generalize, implement code when needed
        {
            blockForestEnvEntity(envEntity);
        }
    }

    /// <summary>
    /// Rebuilds blocking from scratch. The full footprint is unblocked, then blocked with the
    /// entity's own TID, and each of the four areas the entity reports as needing it is blocked
    /// again with TID_BLOCKED. Clearing first keeps an area that no longer needs blocking from
    /// staying blocked after a state change.
    /// </summary>
    public void blockForestEnvEntity(EnvironmentEntity envEntity)
    {
        //forest changed needs to be unblock and block again
        Point cell = new Point();
        Point collArea = new Point();
        int areasCount = 4;//4 areas

        map.blockOrUnblockEnvEntity(envEntity.cell, envEntity.cellsCollW, envEntity.cellsCollH, TID.TID_NONE, TID.TID_NONE, true);//unblock full area
        map.blockOrUnblockEnvEntity(envEntity.cell, envEntity.cellsCollW, envEntity.cellsCollH, envEntity.envModel.TID, envEntity.envModel.TID, false);//block full area

        // Casts 0 to 3 to EnvEntityArea, one value per area.
        for (int i = 0; i < areasCount; i++)
        {
            EnvironmentEntity.EnvEntityArea area = (EnvironmentEntity.EnvEntityArea)i;
            bool needToBlockArea = envEntity.needToBlockArea(area);
            if (needToBlockArea)
            {
                envEntity.getBlockArea(area, ref cell, ref collArea);//block area
                map.blockOrUnblockEnvEntity(cell, collArea.x, collArea.y, envEntity.envModel.TID, TID.TID_BLOCKED, true);
            }
        }
    }
    #endregion

    #region Tryies to remove
    /// <summary>
    /// Deletes the first defender building whose footprint contains the cell, using the full Width
    /// and Height rather than the reduced extents above. It unblocks the map, clears a defense
    /// army's contents and removes the building from the team. Returns false when nothing matches.
    /// </summary>
    public bool tryToDeleteBuilding(Point cell)
    {
        var bList = defenderTeam.getBuildings();
        if (bList == null)
            return false;

        for (int i = 0; i < bList.Count; i++)
        {
            var b = bList[i];
            GridExtensions.gridSpaceToGridSpace(b.cell, Constants.BATTLE_MAP_GRID_SPACE,
                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

            if (TileUtils.cellInCellGroupEqual(
              cell.x, cell.y,
              b.cell.x, b.cell.y, b.buildingModel.Width, b.buildingModel.Height))
            {
                map.unblockFromCenter(b, true);
                if (b is DefenseArmy)
                {
                    DefenseArmy defAr = (DefenseArmy)(b);
                    defAr.clear();
                }
                defenderTeam.removeBuilding(b, true);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks at defender units within 3 cells on both axes, a 7 by 7 box around cell. A unit is
    /// deleted only if its associated building is a DefenseArmy; otherwise scanning continues. The
    /// first match is removed from its army and from the team.
    /// </summary>
    public bool tryToDeleteUnit(Point cell)
    {
        var uList = defenderTeam.getUnits();
        if (uList == null)
            return false;

        for (int i = 0; i < uList.Count; i++)
        {
            var u = uList[i];
            Point relativeCell = u.cell - cell;
            if (Mathf.Abs(relativeCell.x) <= 3 && Mathf.Abs(relativeCell.y) <= 3)//ATTACK_MODE
            {
                var unit = uList[i];
                var b = unit.getBuildingAssociated();
                if (b is DefenseArmy)
                {
                    DefenseArmy defAr = (DefenseArmy)(b);
                    defAr.removeUnit(unit);
                    defenderTeam.removeUnitAtGamePlay(unit, true);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unblocks and destroys the object before touching the list, so this happens even for an
    /// entity the list did not hold; the result reports only the list removal.
    /// </summary>
    public bool tryToDeleteEnvEntity(EnvironmentEntity entity)
    {
        map.blockOrUnblockEnvEntity(entity.cell, entity.cellsCollW, entity.cellsCollH, TID.TID_NONE, TID.TID_NONE, true);
        Destroy(entity.gameObject);
        return environmentEntities.Remove(entity);
    }


    /// <summary>
    /// Calls the trap's own destroy before destroying its game object, then reports whether the
    /// trap was in the list.
    /// </summary>
    public bool tryToDeleteTrap(Trap entity)
    {
        entity.destroy();
        Destroy(entity.gameObject);
        return traps.Remove(entity);
    }

    /// <summary>
    /// Unlike tryToDeleteEnvEntity, this unblocks and destroys only when the entity was actually in
    /// the list.
    /// </summary>
    private bool removeEnvEntityAndDestroy(EnvironmentEntity entity)
    {
        bool removed = false;
        removed = getEnvEntities().Remove(entity);
        if (removed)
        {
            map.blockOrUnblockEnvEntity(entity.cell, entity.cellsCollW, entity.cellsCollH, TID.TID_NONE, TID.TID_NONE, true);
            Destroy(entity.gameObject);
        }
        return removed;
    }
    #endregion

    /// <summary>
    /// Builds a unit and positions it from a cell, without adding it to a team or registering it.
    /// </summary>
    public Unit createUnit(UnitModel unitModel, Team team, Point cell, int ID)
    {
        Unit unit = unitFactory.createUnit(unitModel, team, ID);
        unit.cell = cell;
        unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        return unit;
    }

    /// <summary>
    /// Creates an environment entity in the Middle state without listing or blocking it.
    /// </summary>
    public EnvironmentEntity createEnvEntity(EnvironmentModel envModel, Point cell, int ID)
    {
        return envFactory.createEnvEntity(envModel, cell, this, ID,Ent.Middle);
    }

    /// <summary>
    /// The nav grid takes rows first: cy and cx, then the target's y and x.
    /// </summary>
    public bool canMoveToCell(Point targetCell, int cy, int cx, int height, int width, TID tidImAvoiding)
    {
        var can = map.navGrid.canMoveToTargetCell(cy, cx, targetCell.y, targetCell.x, height, width, (int)tidImAvoiding);
        return can;
    }

    public PathManager getPathManager()
    {
        return pathManager;
    }

    /// <summary>
    /// Queries the spatial grid for potential colliders around the cell's world position. A single
    /// candidate is returned without checking its footprint. With several, the first whose
    /// collision footprint contains the cell wins, and the result is null when none does.
    /// </summary>
    public Unit findUnitsAtPos(Point targetCell, Unit owner)
    {
        Vector2 targetPosition = GridExtensions.gridSpaceToWorldSpace(targetCell, Constants.BATTLE_MAP_GRID_SPACE);
        IList<Unit> units2 = getUnitPotentialColliders(targetPosition, owner);
        int numUnits = units2.Count;
        if (numUnits == 1)
        {
            return units2[0];
        }
        for (int i = 0; i < numUnits; i++)
        {
            int collWidth = units2[i].cellsCollW;
            int collHeight = units2[i].cellsCollH;
            Debug.Log("cx " + units2[i].cell.x + "  cy " + units2[i].cell.y + " widh " + collWidth + "  height " + collHeight);
            if (TileUtils.cellInCellGroupEqual(targetCell.x, targetCell.y,
                units2[i].cell.x, units2[i].cell.y, collWidth, collHeight))
            {
                return units2[i];
            }
        }
        return null;
    }

    public IList<Unit> getUnitPotentialColliders(Vector2 worldPos, Unit owner)
    {
        return spatialGrid.getUnitColliders(worldPos, owner);
    }

    /// <summary>
    /// Linear search of defender buildings by ID; returns null when the ID is absent.
    /// </summary>
    public Building getBuidingByID(int id)
    {
        IList<Building> bulids = defenderTeam.getBuildings();
        for (int i=0; i<bulids.Count; i++)
        {
            if(bulids[i].getID() == id)
            {
                return bulids[i];
            }
        }

        return null;
    }

    public IList<Building> getAllBuidings()
    {
        return defenderTeam.getBuildings();
    }

    public IList<Building> getAllBuidingsByType(TID tid)
    {
        IList<Building> bulids = new List<Building>();
        IList<Building> allBuilds = defenderTeam.getBuildings();
        for (int i = 0; i < allBuilds.Count; i++)
        {
            if (allBuilds[i].buildingModel.TID == tid)
            {
                bulids.Add(allBuilds[i]);
            }
        }

        return bulids;
    }

    /// <summary>
    /// When equal is true, buildings of that TID are kept; when false, all other buildings are
    /// kept.
    /// </summary>
    public IList<Building> getAllBuidingsByType(TID tid, Boolean equal)
    {
        IList<Building> bulids = new List<Building>();
        IList<Building> allBuilds = defenderTeam.getBuildings();
        for (int i = 0; i < allBuilds.Count; i++)
        {
            if ((equal && allBuilds[i].buildingModel.TID == tid)
                || (!equal && allBuilds[i].buildingModel.TID != tid))
            {
                bulids.Add(allBuilds[i]);
            }
        }

        return bulids;
    }

    public UnitFactory getUnitFactory()
    {
        return unitFactory;
    }

    public ComplementFactory getComplementFactory()
    {
        return complementFactory;
    }

    public SpatialHashGrid getSpatialHashGrid()
    {
        return spatialGrid;
    }

    public int getNumBuildingsDefenders()
    {
        return defenderTeam.getNumBuildings();
    }

    /// <summary>
    /// True when exactly one defender building is left.
    /// </summary>
    public bool isOnlyOneBuildingRemaining()
    {
        return defenderTeam.getNumBuildings() == 1;
    }

    public DefenseArmyCollection getDefArmyCollection()
    {
        return defenseArmyCollection;
    }

    public ArmyCampSelector getArmyCampSelector()
    {
        return armyCampSelector;
    }

    public BuildingResource getArmyCampCanHoldUnit(Unit u)
    {
        return armyCampSelector.getArmyCampCanHoldUnit(u);
    }

    public bool isAnyArmyCampFreeForUnit(Unit u)
    {
        return armyCampSelector.canHoldUnitInAnyArmyCamp(u);
    }

    public Team getDefenderTeam()
    {
        return defenderTeam;
    }

    public Team getAttackerTeam()
    {
        return attackerTeam;
    }

    /// <summary>
    /// Creates the tactical position system on first use.
    /// </summary>
    public TacticalPositionSystem getTPS()
    {
        if (TPSystem == null)
        {
            initTPS();
        }
        return TPSystem;
    }

    #region open / close

    /// <summary>
    /// Sets sceneMode from the current scene's open mode, which Update depends on. Path limits
    /// apply in attack and replay. An attack manager is created for attack, scout and replay, so it
    /// stays null in other modes.
    /// </summary>
    public void onGameOpen()
    {
        sceneMode = Singleton<SceneManager>.Instance.getCurScene().getOpenMode();

        pathManager.setUseBattleMapLimits(Singleton<SceneManager>.Instance.isAttackOrReplay());

        if (Singleton<SceneManager>.Instance.isAttack() || Singleton<SceneManager>.Instance.isScout()
            || Singleton<SceneManager>.Instance.isReplay())
        {
            attackManager = new AttackManager(this);
        }

        defenderTeam.onGameOpen();
        attackerTeam.onGameOpen();
    }

    /// <summary>
    /// Disables Update first so no frame runs on half-cleared state. It then clears the teams, the
    /// battle lists, counters, the spawn area, factories, the attack manager, the map, path and
    /// spatial systems, global registries and IDs. The debug spawn counter restarts at 0.
    /// </summary>
    public void onGameClose()
    {
        enabled = false;
        unitsDebugCounter = 0;
        defenderTeam.onGameClose();
        attackerTeam.onGameClose();

        wallDestroyedSys.clear();

        clearProjectiles();
        clearEnvEntities();
        clearSpells();
        clearTraps();

        buildingClassesCounter.clear();

        spawnProtectionArea.clear();
        buildingFactory.clear();

        if (attackManager != null)
        {
            attackManager.onGameClose();
            attackManager = null;
        }
        map.onGameClose();
        armyCampSelector.clear();
        pathManager.clear();
        spatialGrid.clear();
        Singleton<EntityManager>.Instance.clear();
        Singleton<DataPersistent>.Instance.clear();
        unitFactory.clear();

        if (battleMapEditor != null)
        {
            battleMapEditor.clear();
        }
        AdminID.clear();
        defenseArmyCollection.clear();
        battleBatchUpdate.clear();
    }

    /// <summary>
    /// Clears each spell, skipping null slots, then empties the list and the shared spell state.
    /// </summary>
    public void clearSpells()
    {
        for (int i = 0; i < spells.Count; i++)
        {
            if (spells[i] != null)
                spells[i].clear();
        }
        spells.Clear();
        Spell.clearShared();
    }

    public void clearTraps()
    {
        for (int i = 0; i < traps.Count; i++)
        {
            if (traps[i] != null)
            {
                traps[i].destroy();
                Destroy(traps[i].gameObject);
            }
        }
        traps.Clear();
    }

    /// <summary>
    /// Projectiles are destroyed here rather than freed to the pool as in updateProjectiles.
    /// </summary>
    void clearProjectiles()
    {
        for (int i = 0; i < projectiles.Count; i++)
        {
            Destroy(projectiles[i].gameObject);
        }
        projectiles.Clear();
    }

    /// <summary>
    /// Returns each environment object to the pool keyed by its model name.
    /// </summary>
    void clearEnvEntities()
    {
        for (int i = 0; i < environmentEntities.Count; i++)
        {
            PoolSystem.free(environmentEntities[i].envModel.Name, environmentEntities[i].gameObject);
        }
        environmentEntities.Clear();
    }

    public ProjectileFactory getProjectileFactory()
    {
        return projectileFactory;
    }

    public WallDestroyedSystem getWallDestroyedSys()
    {
        return wallDestroyedSys;
    }

    /// <summary>
    /// Rebuilds the protection grid, then its sprite renderers.
    /// </summary>
    public void recreateSpawnProtectionArea()
    {
        spawnProtectionArea.recreateGrid(this);
        spawnProtectionArea.recreateSpriteRenderers();
    }
    
    #endregion

    public IList<EnvironmentEntity> getEnvEntities()
    {
        return environmentEntities;
    }

    public IList<Trap> getAllTraps()
    {
        return traps;
    }

    public AttackManager getAttackManager()
    {
        return attackManager;
    }

    /// <summary>
    /// The spawner does its work in its constructor; the instance is not kept.
    /// </summary>
    public void generateEnvEntities(int num)
    {
        new EnvironmentSpawner(this, num);
    }

    public SpawnProtectionArea getSpawnProcArea()
    {
        return spawnProtectionArea;
    }

    public IList<Projectile> getProjectiles()
    {
        return projectiles;
    }

    /// <summary>
    /// Writes, in this order: the count of attacker units that are not spawning, followed by each
    /// such unit's state; the same for defender units; each defense building's state, with no count
    /// before it; then the projectile count and the state of each projectile that has not impacted.
    /// Spawning units are left out of both the counts and the data.
    /// </summary>
    public void SaveState(GarnovikTMemoryStream memStream)
    {
        int numUnits = 0;
        IList<Unit> team = Singleton<BattleMap>.Instance.getAttackerTeam().getUnits();
        for (int i = 0; i < team.Count; ++i)
        {
            if (!team[i].isSpawning())
            {
                numUnits++;
            }
        }
        memStream.WriteInt(numUnits);
        for (int i = 0; i < team.Count; ++i)
        {
            if (!team[i].isSpawning())
            {
                team[i].SaveState(memStream);
            }
        }

        team = Singleton<BattleMap>.Instance.getDefenderTeam().getUnits();
        numUnits = 0;
        for (int i = 0; i < team.Count; ++i)
        {
            if (!team[i].isSpawning())
            {
                numUnits++;
            }
        }
        memStream.WriteInt(numUnits);
        for (int i = 0; i < team.Count; ++i)
        {
            if (!team[i].isSpawning())
            {
                team[i].SaveState(memStream);
                ++numUnits;
            }
        }

        IList<DefenseBuilding> defBuilds = Singleton<BattleMap>.Instance.getDefenderTeam().getDefBuildings();
        if (defBuilds != null)
        {
            for (int i = 0; i < defBuilds.Count; ++i)
            {
                defBuilds[i].SaveState(memStream);
            }
        }

        // Projectiles
        IList<Projectile> projs = Singleton<BattleMap>.Instance.getProjectiles();
        memStream.WriteInt(projs.Count);
        for (int i = 0; i < projs.Count; ++i)
        {
            if (!projs[i].bImpacted)
            {
                projs[i].SaveState(memStream);
            }
        }
    }

    public void RestoreState(GarnovikTMemoryStream memStream)
    {
    }

    /// <summary>
    /// Follows the same order as SaveState. Each count is checked against the stream with
    /// LogAssertValue, under a label, into MediaReplay.sb, and units, defense buildings and
    /// unimpacted projectiles assert their own state.
    /// </summary>
    public void AssertState(GarnovikTMemoryStream memStream)
    {
        IList<Unit> team = Singleton<BattleMap>.Instance.getAttackerTeam().getUnits();
        int units = 0;
        for (int i = 0; i < team.Count; ++i)
        {
            if (!team[i].isSpawning())
            {
                units++;
            }
        }
        memStream.LogAssertValue(units, "MediaReplay::AttackUnits.Count", MediaReplay.sb);
        for (int i = 0; i < team.Count; ++i)
        {
            if (!team[i].isSpawning())
            {
                team[i].AssertState(memStream);
                units++;
            }
        }

        team = Singleton<BattleMap>.Instance.getDefenderTeam().getUnits();
        units = 0;
        for (int i = 0; i < team.Count; ++i)
        {
            if (!team[i].isSpawning())
            {
                units++;
            }
        }
        memStream.LogAssertValue(units, "MediaReplay::DefUnits.Count", MediaReplay.sb);
        for (int i = 0; i < team.Count; ++i)
        {
            if (!team[i].isSpawning())
            {
                team[i].AssertState(memStream);
                units++;
            }
        }

        IList<DefenseBuilding> defBuilds = Singleton<BattleMap>.Instance.getDefenderTeam().getDefBuildings();
        if (defBuilds != null)
        {
            for (int i = 0; i < defBuilds.Count; ++i)
            {
                defBuilds[i].AssertState(memStream);
            }
        }

        // Projectiles
        IList<Projectile> projs = Singleton<BattleMap>.Instance.getProjectiles();
        memStream.LogAssertValue(projs.Count, "MediaReplay::projectiles.Count", MediaReplay.sb);
        for (int i = 0; i < projs.Count; ++i)
        {
            if (!projs[i].bImpacted)
            {
                projs[i].AssertState(memStream);
            }
        }
    }
}
