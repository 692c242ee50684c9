/*
 * Builds a complete building object for the battle map from a BuildingModel, and fits its extras
 * to the current scene mode. createBuilding drives the steps in a fixed order: it instantiates the
 * village or attack prefab, adds a behaviour class chosen by TID, initialises that Building, then
 * attaches range, GUI and storage extras for the scene mode. After that it positions the sprite
 * and HP bar, builds cells and graphics, and sets sorting orders. The pooled cell and post prefabs
 * are registered once, in the constructor. The two prefab references are cached across calls until
 * clear is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingFactory
{
    
    /// <summary>
    /// Cached village building prefab. It is loaded lazily on the first village creation and reset
    /// by clear.
    /// </summary>
    GameObject _buildingRef;
    /// <summary>
    /// Cached attack-mode building prefab. It is loaded lazily on the first non-village creation.
    /// </summary>
    GameObject _buildingAttackRef;
    /// <summary>
    /// Parent transform under which createBuildingData places every created building.
    /// </summary>
    Transform _buildingContainer;

    /// <summary>
    /// Used to create and position HP bars.
    /// </summary>
    ComplementFactory complementFactory;

    /// <summary>
    /// The pools are initialised here, so the factory must be constructed while an active
    /// BuildingPoolUtils object exists in the scene.
    /// </summary>
    public BuildingFactory(ComplementFactory complementFactory, Transform transform)
    {
        this.complementFactory = complementFactory;
        _buildingContainer = transform;
        initCellPrefab();
    }

    /// <summary>
    /// Registers the building cell and construction post prefabs with PoolSystem, using the
    /// BuildingPoolUtils transform as the pool parent. GameObject.Find returns null when no active
    /// object has that name, and reading .transform then throws a NullReferenceException.
    /// </summary>
    public void initCellPrefab()
    {
        GameObject cellPrefab = Resources.Load<GameObject>("items/buildings/BuildingCell");
        GameObject constructionPost = Resources.Load<GameObject>("items/buildings/BuildingRightPost");

        Transform pool =  GameObject.Find("BuildingPoolUtils").transform;
        PoolSystem.initBuildingCellPrefabPool(cellPrefab, pool);
        PoolSystem.initBuildingConstructionPolesPrefabPool(constructionPost, pool);

    }

    /// <summary>
    /// Returns the initialised Building component. The order matters: the behaviour class must be
    /// added before GetComponent&lt;Building&gt; can find it. init must run before the
    /// mode-specific extras, because they read battleMap and the common model. Sprite and HP bar
    /// positions come after init. The final name and sorting order are set last. id defaults to 0
    /// when the caller passes none.
    /// </summary>
    public Building createBuilding(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id = 0)
    {    
        GameObject Building = null;
	    // Village scenes use the Building prefab; every other scene mode uses BuildingAttack.
	    if(SceneManager.Instance.isVillage()) {
			if(_buildingRef == null) {
				_buildingRef = Resources.Load<GameObject>("items/buildings/Building"); 
			}
            Building = UnityEngine.Object.Instantiate(_buildingRef);
        } else {
			if(_buildingAttackRef == null) {
				_buildingAttackRef = Resources.Load<GameObject>("items/buildings/BuildingAttack");
			}
            Building = UnityEngine.Object.Instantiate(_buildingAttackRef);
        }

        // The HP bar is created before the entity exists and is only attached to it later, by
        // setHPBarPosition.
        GameObject hpBar = complementFactory.createHPBar();
	    CSTransform.setScale(hpBar.transform, 0.8f, 4f);

        // Adds the concrete Building subclass to the fresh object. Without it, the next
        // GetComponent<Building> would return null.
        createBuildingClass(Building, buildingModel);
        Building buildingEntity = Building.GetComponent<Building>();
        buildingEntity.init(world, buildingModel, team, cell, level, id);

        addComponentsDependingOnSceneMode(Building, buildingEntity, buildingModel);

        setSpritePosition(buildingEntity);
        setHPBarPosition(Building.transform, buildingEntity, hpBar); // tem que chamar apos setar todas as direcoes

        // Ground and cell controller come after setHPBarPosition, and before createBuildingData
        // initialises graphics and the controller.
        createCellsAndGround(buildingEntity);
        createBuildingData(buildingEntity);

        // check for cage building
        checkForCageBuilding(buildingEntity);

        RenderOrder.renderOrder(buildingEntity.transform, "Building");

        // add effect listener
        BattleMapGameEntity.onBuildingSpawn(buildingEntity);

        // This overrides the plain model name that createBuildingData set, so the final object
        // name carries the level, for example "Gold Mine Lvl: 3".
        Building.name = buildingModel.Name + " Lvl: " + level;

        // The graphic's sorting order is derived from the blocking pivot cell.
        // checkForCageBuilding uses the center cell instead for its extra sprite.
        int renderOrder = TileUtils.calculateLayerSortingOrder(buildingEntity.getBlockingPivotCell(), 160);
        Building.GetComponentInChildren<BuildingGraphic>().setSoringOrder(renderOrder);

        return buildingEntity;
    }

    /// <summary>
    /// Range indicators are added only for DefenseBuilding entities, and only in village and scout
    /// modes. Resource storage images are added directly in scout and attack/replay. In village
    /// mode, setupBuildingVillageGUI adds them itself for resource buildings. Each of the three
    /// modes gets a construction post. A scene that matches none of the three checks gets no
    /// extras.
    /// </summary>
    void addComponentsDependingOnSceneMode(GameObject buildingStructure, Building buildingEntity, BuildingModel model)
    {
        if(SceneManager.Instance.isVillage()) {
            if(buildingEntity is DefenseBuilding) {
                addRange(buildingStructure, buildingEntity, model);
            }

            this.setupBuildingVillageGUI(buildingEntity);
            buildingEntity.battleMap.getComplementFactory().initConstructionPost(buildingEntity);
        } else if(SceneManager.Instance.isScout()) {
            if(buildingEntity is DefenseBuilding) {
                addRange(buildingStructure, buildingEntity, model);
            }

            if(buildingEntity.getCommonModel().getTID().isAnyResource()) { 
                this.setUpStorageImages(buildingEntity);
            }

            buildingEntity.battleMap.getComplementFactory().initConstructionPost(buildingEntity);
        } else if (SceneManager.Instance.isAttackOrReplay()) {
            if(buildingEntity.getCommonModel().getTID().isAnyResource()) { 
                this.setUpStorageImages(buildingEntity);
            }

			buildingEntity.battleMap.getComplementFactory().initConstructionPost(buildingEntity);
		}
		
	}

    /// <summary>
    /// Ground is created before the cell controller.
    /// </summary>
    void createCellsAndGround(Building buildingEntity)
    {
        CellsFactory.createGround(buildingEntity, false);
        CellsFactory.createCellController(buildingEntity);
    }

    /// <summary>
    /// Places the child named "Sprite" at the world position of a cell to the right of the blocking
    /// pivot. For example, with pivot (5,7) and cellsCollW 3, the cell is (7,7). That cell is
    /// converted through the battle map grid space and then shifted down by a fixed 0.081875 world
    /// units. A missing "Sprite" child makes Find return null and throws.
    /// </summary>
    void setSpritePosition(Building buildingEntity)
    {
        SpriteRenderer sprite = buildingEntity.transform.Find("Sprite").GetComponent<SpriteRenderer>();

        Point cell = buildingEntity.getBlockingPivotCell();
        cell += new Point(buildingEntity.cellsCollW - 1, 0); // -1 because right post has 2 cell width now        

        Vector2 cellPosition = cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
        
        Vector2 pos = cellPosition - new Vector2(0.0f, 0.081875f);
        CSTransform.setPosition(sprite.transform, pos);
    }

    Vector3 getSpriteLocalPosition(int cellWidth, int cellHeight, Sprite sprite)
    {        
        return new Vector3(0.1375f, 0.051874995f, 0.0f);
    }

    void addComponents(Building buildingEntity)
    {
    }

    /// <summary>
    /// Reparents the building under the container and initialises its graphics, then its
    /// controller. Controller init runs after graphics init.
    /// </summary>
    void createBuildingData(Building buildingEntity)
    {
        buildingEntity.transform.parent = _buildingContainer;
        buildingEntity.name = buildingEntity.buildingModel.Name;

        BuildingGraphic graphics = buildingEntity.GetComponentInChildren<BuildingGraphic>();

        bool isWall = buildingEntity.isWall;

        // Walls swap the prefab's BuildingGraphic for a BuildingWallGraphic on the same
        // GameObject. The cast to Wall assumes isWall is true only for entities whose component is
        // a Wall; otherwise it throws an InvalidCastException.
        if(isWall) {
            GameObject graphObj = graphics.gameObject;
            // DestroyImmediate removes the component at once, not at the end of the frame, so it
            // is gone before the replacement is added and before later lookups in this same
            // creation.
            UnityEngine.Object.DestroyImmediate(graphics);

            BuildingWallGraphic wallGraphics = graphObj.AddComponent<BuildingWallGraphic>();
            ((Wall) buildingEntity).setGraphics(wallGraphics);

            wallGraphics.init(buildingEntity);
        } else {
            graphics.init(buildingEntity);
        }

        buildingEntity.getController().init();


        // Setting the level of the spell house
        if(buildingEntity.buildingModel.TID == TID.TID_BUILDING_SPELL_HOUSE && !SceneManager.Instance.isAttackOrReplay())
        {
            // Outside attack and replay, the spell house reports its id and level to the main
            // player's mana system.
            AvaliableManaForAttackSys sys = DataPersistent.Instance.getMainPlayer().getAvaliableManaSys();
            sys.setSpellHouseIDAndLvl(buildingEntity.getID(), buildingEntity.buildingModel.Level);
        }
        
	}
    
	/// <summary>
	/// Maps the TID to a component type. Grouped TIDs share DefenseArmy, DefenseBuilding,
	/// AoEDefenseBuilding or BuildingResource. Any other TID resolves a type from the model name
	/// with its spaces removed; for example "Research Lab" becomes "ResearchLab". If AddComponent
	/// yields null, an error is logged and the plain Building component is added instead, so later
	/// GetComponent&lt;Building&gt; calls still find one.
	/// </summary>
	void createBuildingClass(GameObject go, BuildingModel buildingInfo)
    {	
        Type type = null;

		switch(buildingInfo.TID) {
			case TID.TID_BUILDING_DEFENSE_ARMY:
			case TID.TID_BUILDING_HERO_ALTAR:
            case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
                type = typeof(DefenseArmy);
                break;
			case TID.TID_BUILDING_ARCHER_TOWER_TUT:
			case TID.TID_BUILDING_MINI_ARCHER_TOWER:
			case TID.TID_BUILDING_BALLISTA_TOWER:
            case TID.TID_BUILDING_ANCIENT_DART_TOWER:
            case TID.TID_BUILDING_ARCHER_TOWER:
			case TID.TID_BUILDING_WAVE_TOWER:
            case TID.TID_BUILDING_MORTAR:
                type = typeof(DefenseBuilding);
                break;
            case TID.TID_BUILDING_ANCIENT_ICE_TOWER:
                type = typeof(AoEDefenseBuilding);
                break;
			case TID.TID_BUILDING_ARMY_CAMP:
            case TID.TID_BUILDING_MANA_STORAGE:
			case TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR:
			case TID.TID_BUILDING_ANCIENT_GOLD_MINE:
			case TID.TID_BUILDING_FOOD_COLLECTOR:
			case TID.TID_BUILDING_FOOD_STORAGE:
			case TID.TID_BUILDING_GOLD_MINE:
            case TID.TID_BUILDING_GOLD_STORAGE:
                type = typeof(BuildingResource);
				break;
			default:
                string typeName = convertName(buildingInfo.Name);
                // Type.GetType with an unqualified name searches only the calling assembly and
                // mscorlib, and returns null when nothing matches.
                type = System.Type.GetType(typeName);
				break;
		}

        if(go.AddComponent(type) == null) {
            Debug.LogError("Controlled BUG>Building Class " + convertName(buildingInfo.Name) + " NOT FOUND");
            go.AddComponent<Building>();
        }
    }

    /// <summary>
    /// Removes spaces only. Other characters and the case are kept as they are.
    /// </summary>
    String convertName(string name)
    {
        return name.Replace(" ", string.Empty);
    }

    void setHPBarPosition(Transform buildingStructure, Building building, GameObject hpbar)
    {
        complementFactory.setHPBarPosition(buildingStructure, building, hpbar);
    }

    /// <summary>
    /// Parents the target cross to the structure, places it 0.1 units above the building center,
    /// then calls setHPBar on the building.
    /// </summary>
    void setTargetCrossPosition(Transform buildingStructure, Building building, GameObject targetCross)
    {
        Transform targetCrossTransform = targetCross.transform;

        Vector2 center = building.getCenter();

        targetCrossTransform.parent = buildingStructure.transform;
        CSTransform.setPosition(targetCrossTransform, center.x, center.y + 0.1f);

        building.setHPBar();
    }

    /// <summary>
    /// Creates an AttackRange object at the building center and sizes it from the model's footprint
    /// and its min and max attack range. It goes under the "GUI" child when one is found, otherwise
    /// under the root. The controller keeps a reference to it.
    /// </summary>
    void addRange(GameObject buildingStructure, Building building, BuildingModel buildingModel)
    {
        Transform guiTransform = buildingStructure.transform.Search<Transform>("GUI");

        GameObject rangeRef = Resources.Load<GameObject>("items/complements/attackrange/Range");
        GameObject rangeGO = UnityEngine.Object.Instantiate(rangeRef);
        rangeGO.name = "AttackRange";
        CSTransform.setPosition(rangeGO.transform, building.getCenter());

        if(guiTransform != null) {
            rangeGO.transform.parent = guiTransform;
        } else {
            rangeGO.transform.parent = buildingStructure.transform;
        }


        RangeController range = rangeGO.GetComponent<RangeController>();
        range.init(buildingModel.BuildingW, buildingModel.BuildingH, buildingModel.AttackRange, buildingModel.MinAttackRange);

        building.getController().setAttackRangeRef(range);
    }

    /// <summary>
    /// Attaches the attack-mode entity GUI through ComplementFactory, the same way the village
    /// variant does.
    /// </summary>
    public void setupBuildingAttackGUI (Building entity)
    {
        ComplementFactory.attachAttackEntityGUI(entity.gameObject, entity);
    }

    /// <summary>
    /// Attaches the village GUI, then adds per-type HUD pieces. The branches form an else-if chain:
    /// resource buildings, barrack, spell house, research lab. A building gets at most one of these
    /// sets. The item-building time plan is checked separately and can be added on top of any of
    /// them.
    /// </summary>
    public void setupBuildingVillageGUI(Building entity)
    {
        ComplementFactory.attachVillageEntityGUI(entity.gameObject, entity);

        // Signal light
        if (entity.getCommonModel().getTID().isAnyResource())
        {
            // This cast assumes that every TID where isAnyResource is true received a
            // BuildingResource-derived component in createBuildingClass. Otherwise it throws.
            BuildingResource buildingCollector = (BuildingResource)entity;

            if (buildingCollector.isBuildingCollector())
            {
                Transform guiTransform = entity.transform.Search("GUI");

                string signalURL = "gui/Signals/StandardSignal";
                // Collector signal: a clickable StandardSignal instance that selects the collector
                // when pressed.
                BHUDSignalCollector bhudsignal = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDSignalCollector>();

                CanvasGroup canvasGroup = bhudsignal.gameObject.AddComponent<CanvasGroup>();
                // ignoreParentGroups stops parent CanvasGroup settings from disabling this signal,
                // and blocksRaycasts lets it receive the click.
                canvasGroup.ignoreParentGroups = true;
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;

                UIButton button = bhudsignal.gameObject.AddComponent<UIButton>();
                // No transition means no colour tint or sprite swap on press.
                button.transition = Selectable.Transition.None;

				Navigation nav = new Navigation();
				// Mode None keeps keyboard or gamepad navigation from moving to or away from this
				// button.
				nav.mode = Navigation.Mode.None;
				button.navigation = nav;

				button.onClick.AddListener(() =>
                {
                    // The lambda captures buildingCollector, so each signal selects its own
                    // building, with 0.0f as the second argument.
                    buildingCollector.getController().setSelected(true, 0.0f);
                });

                bhudsignal.name = "CollectorSignalSprite";
                // The sprite name is built from the produced resource in lower case. For example,
                // ProducesResource "Gold" gives "gui_collect_gold_signal".
                signalURL = "gui_collect_" + entity.buildingModel.ProducesResource.ToLower() + "_signal";
                Sprite sprite = SpriteCache.Instance.getGUISprite(signalURL);

                bhudsignal.GetComponent<Image>().sprite = sprite;
                bhudsignal.GetComponent<Image>().SetNativeSize();
                bhudsignal.transform.SetParent(guiTransform);
                bhudsignal.transform.localPosition = Vector3.zero;
                bhudsignal.transform.localScale = Vector3.one;
                // Signals use a 0.2 Y offset, progress bars and images 0.4, the item time plan
                // 0.8, and the boost effect -0.2.
                bhudsignal.setOffsetYPosition(0.2f);
                bhudsignal.setBuildingAndRegisterListeners(entity);

                signalURL = "gui/Signals/ResourceNumber";
                BHUDResourceCollectNumber resourceNumber = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).GetComponent<BHUDResourceCollectNumber>();
                resourceNumber.transform.SetParent(guiTransform);
                resourceNumber.transform.localPosition = Vector3.zero;
                resourceNumber.setBuildingAndRegisterListeners(entity);

                signalURL = "gui/Signals/StandardSignal";
                BHUDBoostCollector bhudBoostCollector = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDBoostCollector>();
                bhudBoostCollector.name = "BoostSignalSprite";
                signalURL = "gui/Signals/collector_boosted_effect";
                // Unlike the other signals, the boost sprite is loaded directly from Resources
                // rather than from SpriteCache, and SetNativeSize is not called on it.
                sprite = Resources.Load<Sprite>(signalURL);

                bhudBoostCollector.GetComponent<Image>().sprite = sprite;
                bhudBoostCollector.GetComponent<Image>().color = Color.white;
                bhudBoostCollector.transform.SetParent(entity.transform.Search("GUI"));
                bhudBoostCollector.transform.localPosition = Vector3.zero;
                bhudBoostCollector.setOffsetYPosition(-0.2f);
                bhudBoostCollector.setBuildingAndRegisterListeners(entity);
            }
            else if (entity.buildingModel.TID != TID.TID_BUILDING_MANA_STORAGE && entity.buildingModel.TID != TID.TID_BUILDING_TOWN_HALL)
            {
                string signalURL = "gui/Signals/StandardSignal";
                BHUDSignalStorage bhudsignal = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDSignalStorage>();

                bhudsignal.name = "StorageFullSignalSprite";
                signalURL = "gui_full_signal";
                Sprite sprite = SpriteCache.Instance.getGUISprite(signalURL);

                bhudsignal.GetComponent<Image>().sprite = sprite;
                bhudsignal.GetComponent<Image>().SetNativeSize();
                bhudsignal.GetComponent<Image>().color = Color.white;
                bhudsignal.transform.SetParent(entity.transform.Search("GUI"));
                bhudsignal.transform.localPosition = Vector3.zero;
                bhudsignal.transform.localScale = Vector3.one;
                bhudsignal.setOffsetYPosition(0.2f);
                bhudsignal.setBuildingAndRegisterListeners(entity);
            }

            // Runs for every resource building, collector or not. setUpStorageImages applies its
            // own exclusions.
            this.setUpStorageImages(entity);
        }
        else if (entity.buildingModel.TID == TID.TID_BUILDING_BARRACK)
        {
            Transform guiTransform = entity.transform.Search("GUI");

            // Timebar
            string signalURL = "gui/Signals/ProductionBar";
            // Barrack HUD: a production time bar and a unit image share offset 0.4, and the full
            // and train signals share offset 0.2. Each piece registers listeners on the entity to
            // update itself.
            BHUD timeBar = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDBarrackProductionTimeBar>();
            timeBar.name = "BarrackProductionBar";
            timeBar.transform.SetParent(guiTransform);
            timeBar.transform.localPosition = Vector3.zero;
            timeBar.setOffsetYPosition(0.4f);
            timeBar.setBuildingAndRegisterListeners(entity);

            // Image
            signalURL = "gui/Signals/ProductionUnitImage";
            BHUD viewImage = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDBarrackProductionUnitImage>();
            viewImage.name = "BarrackProductionUnitImage";
            viewImage.transform.SetParent(guiTransform);
            viewImage.transform.localPosition = Vector3.zero;
            viewImage.setOffsetYPosition(0.4f);
            viewImage.setBuildingAndRegisterListeners(entity);

            signalURL = "gui/Signals/StandardSignal";
            BHUDBarrackProductionFull signal1 = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDBarrackProductionFull>();

            signal1.name = "BarrackProductionTrainFull";
            signalURL = "gui_full_signal";
            Sprite sprite1 = SpriteCache.Instance.getGUISprite(signalURL);

            signal1.GetComponent<Image>().sprite = sprite1;
            signal1.GetComponent<Image>().color = Color.white;
            signal1.transform.SetParent(entity.transform.Search("GUI"));
            signal1.transform.localPosition = Vector3.zero;
            signal1.transform.localScale = Vector3.one;
            signal1.setOffsetYPosition(0.2f);
            signal1.setBuildingAndRegisterListeners(entity);
            // SetNativeSize runs here after listener registration, whereas the collector and
            // storage signals call it right after assigning the sprite.
            signal1.GetComponent<Image>().SetNativeSize();

            // Train Signal light
            signalURL = "gui/Signals/StandardSignal";
            BHUDBarrackProductionTrain signal = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDBarrackProductionTrain>();

            signal.name = "BarrackProductionTrain";
            signalURL = "gui_train_signal";
            Sprite sprite = SpriteCache.Instance.getGUISprite(signalURL);

            signal.GetComponent<Image>().sprite = sprite;
            signal.GetComponent<Image>().color = Color.white;
            signal.transform.SetParent(entity.transform.Search("GUI"));
            signal.transform.localPosition = Vector3.zero;
            signal.transform.localScale = Vector3.one;
            signal.setOffsetYPosition(0.2f);
            signal.setBuildingAndRegisterListeners(entity);
            signal.GetComponent<Image>().SetNativeSize();
        }
        else if (entity.buildingModel.TID == TID.TID_BUILDING_SPELL_HOUSE)
        {
            Transform guiTransform = entity.transform.Search("GUI");

            // Timebar
            string signalURL = "gui/Signals/ProductionBar";
            // Spell house HUD follows the barrack layout with mana-specific components, plus a
            // floating mana image at the end.
            BHUD timeBar = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDManaProductionTimeBar>();
            timeBar.name = "ManaProductionBar";
            timeBar.transform.SetParent(guiTransform);
            timeBar.transform.localPosition = Vector3.zero;
            timeBar.setOffsetYPosition(0.4f);
            timeBar.setBuildingAndRegisterListeners(entity);

            // Image
            signalURL = "gui/Signals/ProductionUnitImage";
            BHUD viewImage = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDManaProductionUnitImage>();
            viewImage.name = "ManaProductionUnitImage";
            viewImage.transform.SetParent(guiTransform);
            viewImage.transform.localPosition = Vector3.zero;
            viewImage.setOffsetYPosition(0.4f);
            viewImage.setBuildingAndRegisterListeners(entity);

            signalURL = "gui/Signals/StandardSignal";
            BHUDManaProductionFull signal1 = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDManaProductionFull>();

            signal1.name = "ManaProductionFull";
            signalURL = "gui_full_signal";
            Sprite sprite1 = SpriteCache.Instance.getGUISprite(signalURL);

            signal1.GetComponent<Image>().sprite = sprite1;
            signal1.GetComponent<Image>().color = Color.white;
            signal1.transform.SetParent(entity.transform.Search("GUI"));
            signal1.transform.localPosition = Vector3.zero;
            signal1.transform.localScale = Vector3.one;
            signal1.setOffsetYPosition(0.2f);
            signal1.setBuildingAndRegisterListeners(entity);
            signal1.GetComponent<Image>().SetNativeSize();

            // Prodn Signal light
            signalURL = "gui/Signals/StandardSignal";
            BHUDManaProductionTrain signal = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDManaProductionTrain>();

            signal.name = "ManaProductionTrain";
            signalURL = "gui_fill_mana_signal";
            Sprite sprite = SpriteCache.Instance.getGUISprite(signalURL);

            signal.GetComponent<Image>().sprite = sprite;
            signal.GetComponent<Image>().color = Color.white;
            signal.transform.SetParent(entity.transform.Search("GUI"));
            signal.transform.localPosition = Vector3.zero;
            signal.transform.localScale = Vector3.one;
            signal.setOffsetYPosition(0.2f);
            signal.setBuildingAndRegisterListeners(entity);
            signal.GetComponent<Image>().SetNativeSize();

            // Prod Signal light
            Transform produceImage = new GameObject("FloatingManaImage").transform;
            BHUDManaProductionProduce signalProd = produceImage.gameObject.AddComponent<BHUDManaProductionProduce>();

            produceImage.SetParent(entity.transform.Search("GUI"));
            produceImage.localPosition = Vector3.zero;
            signalProd.setBuildingAndRegisterListeners(entity);
        }
        else if (entity is ResearchLab)
        {
            setupGUIResearchLab(entity);
        }

        // Item-derived buildings get a time plan GUI whatever other branch ran above.
        if (ItemModel.isBuildingFromItem(entity.getCommonModel().getTID()))
        {
            setupGUIItemBuilding(entity);
        }
    }

    void setupGUIItemBuilding(Building building)
    {
        // Image
        string signalURL = "gui/Signals/TimePlanGUI";
        // This prefab already contains BHUDTimePlan, so it is fetched with GetComponent rather
        // than added.
        BHUDTimePlan timePlan = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).GetComponent<BHUDTimePlan>();
        timePlan.name = "TimePlanGUI";
        timePlan.transform.SetParent(building.transform.Search("GUI"));
        timePlan.transform.localPosition = Vector3.zero;
        timePlan.setOffsetYPosition(0.8f);
        timePlan.setBuildingAndRegisterListeners(building);
    }

    /// <summary>
    /// For the cage TID, adds a child sprite centred above the building. Its bottom sits 0.1 units
    /// above the center, since the sprite is raised by half its height plus 0.1. Its sorting order
    /// comes from the center cell.
    /// </summary>
    void checkForCageBuilding(Building buildingEntity)
    {
        if(buildingEntity.buildingModel.TID == TID.TID_CAGE_BUILDING) {
            GameObject guy = new GameObject("CageBuildingGuy");
            SpriteRenderer renderer = guy.AddComponent<SpriteRenderer>();
            Sprite sprite = Resources.Load<Sprite>("items/tutorial/cage_building_guy");
            renderer.sprite = sprite;
            renderer.sortingOrder = TileUtils.calculateLayerSortingOrder(buildingEntity.getCenterCell(), 160);

            guy.transform.SetParent(buildingEntity.transform);
            CSTransform.setPosition(guy.transform, buildingEntity.getCenter() + new Vector2(0.0f, (renderer.sprite.bounds.size.y / 2) + 0.1f));
        }
    }

    /// <summary>
    /// Drops only the cached village prefab, so the next village creation reloads it from
    /// Resources. The attack prefab stays cached.
    /// </summary>
    public void clear()
    {
        _buildingRef = null;
    }

    /// <summary>
    /// Research lab HUD uses the same layout: a time bar and an image at offset 0.4, and a research
    /// signal at 0.2. Here the signal is parented and positioned before its sprite is assigned.
    /// </summary>
    void setupGUIResearchLab(Building building)
    {
        // Timebar
        string signalURL = "gui/Signals/ProductionBar";
        BHUD timeBar = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDResearchLabTimeBar>();
        timeBar.name = "BHUDResearchLabTimeBar";
        timeBar.transform.SetParent(building.transform.Search("GUI"));
        timeBar.transform.localPosition = Vector3.zero;
        timeBar.setOffsetYPosition(0.4f);
        timeBar.setBuildingAndRegisterListeners(building);

        // Image
        signalURL = "gui/Signals/ProductionUnitImage";
        BHUD viewImage = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDResearchLabResearchImage>();
        viewImage.name = "BHUDResearchLabResearchImage";
        viewImage.transform.SetParent(building.transform.Search("GUI"));
        viewImage.transform.localPosition = Vector3.zero;
        viewImage.setOffsetYPosition(0.4f);
        viewImage.setBuildingAndRegisterListeners(building);

        // Research Signal light
        signalURL = "gui/Signals/StandardSignal";
        BHUDResearchSignal signal = GameObject.Instantiate(Resources.Load<GameObject>(signalURL)).AddComponent<BHUDResearchSignal>();

        signal.name = "BHUDResearchSignal";
        signal.transform.SetParent(building.transform.Search("GUI"));
        signal.transform.localPosition = Vector3.zero;
        signal.transform.localScale = Vector3.one;
        signal.setOffsetYPosition(0.2f);

        signalURL = "gui_research_signal";
        Sprite sprite = SpriteCache.Instance.getGUISprite(signalURL);

        signal.GetComponent<Image>().sprite = sprite;
        signal.GetComponent<Image>().SetNativeSize();
        signal.setBuildingAndRegisterListeners(building);
    }

    /// <summary>
    /// Adds a storage image under the "Sprite" child, which is also where setSpritePosition places
    /// the building sprite. It is skipped for the town hall, mana storage and army camp. The image
    /// gets its own SpriteRenderer, and it is offset by 0.2 before its listeners are registered.
    /// </summary>
    public void setUpStorageImages(Building entity)
    {
        if (entity.buildingModel.TID != TID.TID_BUILDING_TOWN_HALL && entity.buildingModel.TID != TID.TID_BUILDING_MANA_STORAGE && entity.buildingModel.TID != TID.TID_BUILDING_ARMY_CAMP)
        {
            BHUDStorageImage storageImage = (new GameObject("StorageImage")).AddComponent<BHUDStorageImage>();
            storageImage.gameObject.AddComponent<SpriteRenderer>();
            storageImage.transform.SetParent(entity.transform.Find("Sprite"));
            storageImage.transform.localPosition = Vector3.zero;
            storageImage.transform.localScale = Vector3.one;
            storageImage.setOffsetYPosition(0.2f);
            storageImage.setBuildingAndRegisterListeners(entity);
        }
    }
}
