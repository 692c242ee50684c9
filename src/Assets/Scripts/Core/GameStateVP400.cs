/*
 * Converts a player's game state between live game objects and compact SimpleJSON trees with short
 * keys, in both directions. loadPlayerGameState chooses a path from the current scene. In the
 * village it loads the main player's full state. When scouting or attacking it loads only an
 * enemy's player info, research and base. In a replay it first hands the recorded log to the
 * replay system, then loads the enemy state stored inside that log. getPlayerGameState builds the
 * reverse object, with keys that mirror what the loaders read. The methods share global singletons
 * (BattleMap, DataPersistent, GlobalTimePlanner, AdminID), and every restored entity ID is
 * reported to AdminID.lastUsedID, while some loaders mint fresh IDs instead of keeping stored
 * ones. Static helpers also convert big-map sector nodes and big-map movements.
 */
using GarnoVik;
using GarnoVik.Replay;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stateless apart from the JSON manager: each load or save call reads or writes singleton state
/// directly, so the order in which the load methods run matters.
/// </summary>
public class GameStateVP400 {

    /// <summary>
    /// Receives start and finish notifications around building, defense unit and replay loading.
    /// </summary>
    protected JSONManager jsonManager;
    protected List<DelayedBuildingProduction> _delayedResourceProd;
    protected List<DelayedBuildingProduction> _delayedBarracks;

    /// <summary>
    /// The manager is only stored here; nothing is loaded until loadPlayerGameState is called.
    /// </summary>
    public GameStateVP400(JSONManager jsonManager):base(){
        this.jsonManager = jsonManager;
    }

    /// <summary>
    /// Expects keys r (array of quests offered this round, each with t and l), d (index of the
    /// accepted quest, negative when none), c (progress of the accepted quest's first condition)
    /// and ct (when the next quest becomes available). This is the layout written by
    /// getQuestStateNode. Example: r holds 3 entries and d is 1, so quests[1] is accepted with its
    /// first condition set to c, and the history keeps all 3 with index 1.
    /// </summary>
    protected void loadQuestSys(JSONNode node, QuestSys questSys) {
        JSONNode roundNode = node["r"];
        int selIndx = node["d"].AsInt;
        int curValue = node["c"].AsInt;
        int nextQuestAvaliable=node["ct"].AsInt;
        QuestGuyHistory questGuyHistory;
        // With no offered quests, the history keeps only the next-availability time, and the index
        // is forced to -1 so nothing counts as accepted.
        if (roundNode == null || roundNode.Count == 0) {
            questGuyHistory = new QuestGuyHistory(null, -1,nextQuestAvaliable);
            questSys.setQuestGuyHistory(questGuyHistory);
            return;
        }
        // Quest models are looked up by type and level; the array order must match the stored
        // order because d indexes into it.
        QuestModel[] quests = new QuestModel[roundNode.Count];
        for (int i = 0; i < quests.Length; i++) {
            TID qTID = (TID)roundNode[i]["t"].AsInt;
            int level = roundNode[i]["l"].AsInt;
            quests[i] = BaseModel<QuestModel>.getByTID(qTID, level);
        }
        // Any negative d means the player declined or has not chosen; d must be below the round
        // count, otherwise quests[selIndx] throws.
        bool questAccepted = selIndx >= 0;
        if (questAccepted) {
            Quest curQuest = new Quest(quests[selIndx]);
            // Only the first condition's progress is stored, so quests with several conditions
            // come back with the others at their initial values.
            curQuest.getConditions()[0].setValue(curValue);
            questSys.acceptQuest(curQuest);
        }
        questGuyHistory = new QuestGuyHistory(quests, selIndx, nextQuestAvaliable);
        questSys.setQuestGuyHistory(questGuyHistory);
        // Runs only after both the accepted quest and the history are in place, so the check sees
        // the complete restored state.
        questSys.checkQuests();
    }

    /// <summary>
    /// Restores items from k (index where locked slots start) and i (array of items with i, t, l,
    /// ct and optionally c and ei). An item whose ct is positive or -1 is in use. If its timer has
    /// not finished, its affected entity IDs are restored and it goes to the active list. If the
    /// timer has already finished, it is added to neither list. Any other item goes to the
    /// inventory list. Every item ID still reaches AdminID.lastUsedID, so later IDs cannot collide.
    /// </summary>
    protected void loadItemInventory(JSONNode invNode, ItemInventory itemInv) {
        itemInv.setIndexStartLocked(invNode["k"].AsInt);
        JSONArray activeIds = invNode["i"].AsArray;
        for (int i = 0; i < activeIds.Count; i++) {
            JSONClass cN = activeIds[i].AsObject;
            int itemId = cN["i"].AsInt;
            TID itemTID = (TID)cN["t"].AsInt;
            int itemLevel = cN["l"].AsInt;
            double completeTimeSec = cN["ct"].AsDouble;
            // Example: ct 0 means idle, ct 1500.0 or -1 means in use; getItemInventoryNode writes
            // 0 for idle items and the planner's completion time for items in use.
            bool isItemInUse = completeTimeSec > 0 || completeTimeSec == -1;
            Item item = Singleton<BattleMap>.Instance.createItem(itemId, itemTID, itemLevel);
            // Items that wrap another item store its type and level under c; the wrapped model is
            // attached before the item is placed anywhere.
            if (item._model.ContainsItem) {
                JSONNode containsItemCN = cN["c"];
                TID containTID = (TID)(containsItemCN["t"].AsInt);
                int containLevel = containsItemCN["l"].AsInt;
                Debug.Log("containsItemTID " + containTID);
                ItemModel containModel = BaseModel<ItemModel>.getByTID(containTID, containLevel);
                item.setContainsItemModel(containModel);
            }
            item.setUsing(isItemInUse);
            if (isItemInUse) {
                bool alreadyDone=SingletonEntity<GlobalTimePlanner>.Instance.isComplete(completeTimeSec);
                if(alreadyDone){
                    //Nothing to do. 
                }else{
                    // ei lists the IDs of the entities the item's effect was applied to; the
                    // behavior needs them together with the completion time to resume the effect.
                    JSONArray entityIDs = cN["ei"].AsArray;
                    IList<int> entitiesIDs = new List<int>(entityIDs.Count);
                    for (int j = 0; j < entityIDs.Count; j++) {
                        entitiesIDs.Add(entityIDs[j].AsInt);
                    }
                    item.getBehavior().loadFromJson(entitiesIDs, completeTimeSec);
                    itemInv.addItemToActive(item);
                }
            } else {
                itemInv.addNewItemToList(item, true);
            }
            // Reported even for items that were skipped above, so the ID counter always advances
            // past every stored item ID.
            AdminID.lastUsedID(itemId);
        }
    }

    /// <summary>
    /// The array position becomes the slot index. getSpellsEquipped omits TID_NONE entries, so a
    /// saved [A, none, B] is written as [A, B] and B is loaded into slot 1.
    /// </summary>
    protected void loadSpellsEquipped(JSONNode spellEpNode, SpellEquipped spellEquipped) {
        JSONArray spellsEquipped = spellEpNode.AsArray;
        for (int i = 0; i < spellsEquipped.Count; i++) {
            TID spellTID = (TID)spellsEquipped[i].AsInt;
            spellEquipped.equipSpell(spellTID, i);
        }
    }

    /// <summary>
    /// Each entry carries t (a unit or spell type) and l (its researched level); the same layout is
    /// produced by getReserachInfo.
    /// </summary>
    protected void loadResearchInfo(JSONNode node, ResearchInfo researchInfo) {
        JSONArray spellTIDs = node.AsArray;
        for (int i = 0; i < spellTIDs.Count; i++) {
            researchInfo.setLevel((TID)spellTIDs[i]["t"].AsInt, spellTIDs[i]["l"].AsInt);
        }
    }

    /// <summary>
    /// Rebuilds capture records from i (kept as a string), l, m with x and y, t, cpt (time
    /// captured) and s (last processing time), adding them in stored order.
    /// </summary>
    protected void loadCaptureManager(JSONNode node, CaptureManager captureMan) {
        JSONArray capsNode = node.AsArray;
		CaptureInfo capInfo;
        for (int i = 0; i < capsNode.Count; i++) {
             capInfo = new CaptureInfo();
            capInfo.PVEId = capsNode[i]["i"].Value;
            capInfo.PVELvl = capsNode[i]["l"].AsInt;
            capInfo.PVEPos = new Point(capsNode[i]["m"]["x"].AsInt, capsNode[i]["m"]["y"].AsInt);
            capInfo.PVEType = (TID)capsNode[i]["t"].AsInt;
            capInfo.timeCaptured = capsNode[i]["cpt"].AsDouble;
            capInfo.lastProcessTime = capsNode[i]["s"].AsDouble;
            captureMan.addCaptureInfo(capInfo);
        }
    }

    /// <summary>
    /// Each entry is parsed by ReplayLog's own constructor; the manager is notified only after
    /// every log has been added.
    /// </summary>
    protected void loadReplays(JSONNode node, ReplaySys replaySys) {
        JSONArray replayLogsNode = node.AsArray;
        for (int i = 0; i < replayLogsNode.Count; i++) {
            JSONNode replayLogNode = replayLogsNode[i];
            ReplayLog replayLog = new ReplayLog(replayLogNode);
            replaySys.addReplayLog(replayLog);
        }
        jsonManager.onReplaysWereLoaded ();
    }

    /// <summary>
    /// Traps, environment, buildings and then defense units; defense units must come last because
    /// loadDefenseUnits finds each army building by ID through EntityManager.
    /// </summary>
    protected void loadBattleMap(JSONNode battleMap,bool isVillage) {
        JSONNode trapsNode = battleMap["t"];
        loadTraps(trapsNode);
        JSONNode envNode = battleMap["e"];
        loadEnvEntities(envNode);
        JSONNode buildingsNode = battleMap["b"];
        loadBuildings(buildingsNode);
        JSONNode defenseUnits = battleMap["du"];
        loadDefenseUnits(defenseUnits, Singleton<BattleMap>.Instance);
    }

    /// <summary>
    /// Traps are attached to the defender team. l, i and tr are read with int.Parse, which throws
    /// on a missing or non-numeric value, while AsInt-read fields fall back to 0.
    /// </summary>
    protected void loadTraps(JSONNode trapsNode) {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        JSONArray traps = trapsNode.AsArray;
        for (int i = 0; i < traps.Count; i++) {
            JSONNode trapNode = traps[i];
            TID trapTID = (TID)trapNode["t"].AsInt;
            int trapLvl = int.Parse (trapNode["l"]);
            Point pos = new Point(trapNode["x"].AsInt, trapNode["y"].AsInt);
            int ID = int.Parse (trapNode["i"]);
            // getTrapsNode writes "1" for traps that are no longer alive, so they come back
            // destroyed.
            bool isTrapDestroyed = int.Parse (trapNode["tr"]) == 1;
            double upgradeCompleteSec=trapNode["ct"].AsDouble;
            TrapModel trapModel = BaseModel<TrapModel>.getByTID(trapTID, trapLvl);
            Trap trap = battleMap.addTrap(trapModel, pos, battleMap.getDefenderTeam(), ID, isTrapDestroyed);
            // ct is the stored upgrade completion time; a positive value resumes the upgrade, and
            // 0 means the trap was idle.
            if(upgradeCompleteSec>0){
                //Loaded trap, start continueToUpgrade trap
                trap.getController().continueToUpgrade(upgradeCompleteSec, false);
            }
            AdminID.lastUsedID(ID);
        }
    }

    /// <summary>
    /// Obstacles are always loaded at level 1, in the Bottom entity state. Each entry is wrapped in
    /// its own try block, so one malformed obstacle is logged and skipped without stopping the
    /// rest.
    /// </summary>
    protected void loadEnvEntities(JSONNode envNode) {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        JSONArray envs = envNode.AsArray;
        for (int i = 0; i < envs.Count; i++) {
            try {
                JSONNode envObstacle = envs[i];
                TID envTID = (TID)envObstacle["t"].AsInt;
                Point pos = new Point(envObstacle["x"].AsInt, envObstacle["y"].AsInt);
                int ID = int.Parse (envObstacle["i"]);
                double completeTime=envObstacle["ct"].AsDouble;
                EnvironmentModel envModel = BaseModel < EnvironmentModel >.getByTID(envTID, 1);
                EnvironmentEntity re = battleMap.addEnvEntity(EntityProcessor.EntityState.Bottom, envModel, pos, ID);
                // A positive ct is the completion time of a removal in progress, as written by
                // getJSONNodeOf.
                if(completeTime>0){
                    //Loaded env, start remove env
                    re.getController().continueToRemove(completeTime);
                }
                AdminID.lastUsedID(ID);
            } catch (Exception e) {
                Debug.Log(e.ToString());
            }
        }
        // Runs once after all obstacles exist, so the water entities are processed against the
        // full set.
        EntityProcessor.processEntities(TID.TID_ENV_WATER);
    }

    /// <summary>
    /// Reads t, x, y, i, l, u and ct for each building. A stored level of 0 marks a building still
    /// being created: it is built at level 1 and flagged as new so its construction timer can
    /// resume. u equal to 1 grants the construction XP to the main player, so the player must
    /// already be registered with DataPersistent. Otherwise a positive ct resumes the timer. Load
    /// notifications bracket the whole loop.
    /// </summary>
    protected void loadBuildings(JSONNode buildingsNode) {
        jsonManager.onBuildingsStartLoading ();
        TID buildingTID;
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        Point pos;
        Building building=null;

        JSONArray buildings = buildingsNode.AsArray;
        for (int i = 0; i < buildings.Count; i++) {
            JSONNode node = buildings[i].AsObject;

            buildingTID = (TID)node["t"].AsInt;
            pos = new Point(node["x"].AsInt, node["y"].AsInt);
            int ID = int.Parse (node["i"]);
            int lvl = node["l"].AsInt;
            bool isConstructionCompleted = node["u"].AsInt == 1;
            double upgradeCompleteSec=node["ct"].AsDouble;
            // Example: l 0 gives isNew true and level 1; l 4 gives isNew false and level 4.
            // buildingData writes 0 while the controller is creating.
            bool isNew = lvl==0;
            lvl=lvl==0?lvl+1:lvl;
            building = battleMap.createAndAddBuilding(buildingTID, lvl, pos, ID);
            // buildingData always writes u as 0, so states saved by this class take the upgrade
            // branch or neither branch.
            if (isConstructionCompleted) {
                int constructionXP = building.buildingModel.ConstructionXP;
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.EXPERIENCE, constructionXP, null);
                Singleton<BattleMap>.Instance.addEffectAndPlay("Building Complete");
            } else if (upgradeCompleteSec > 0) {
				//Loaded building, start to upgrade
                building.getController().continueToUpgrade(upgradeCompleteSec,isNew);
            }
            //Checks if the building is under upgrade, to start it
            building.getController().finishLoadFromServer();
			
			//Checks if it is a resource building to set picked resources and milestones
            loadBuildingsByType(building, node);
            AdminID.lastUsedID(building.getID());
        }
        jsonManager.onBuildingsWereLoaded ();

    }

    /// <summary>
    /// Collectors get their uncollected amount v back before the storage refresh; other resource
    /// buildings only refresh. buildingDataByType writes v for the two collector and two mine TIDs.
    /// </summary>
    protected void loadBuildingsByType(Building building, JSONNode node) {
        if (building is BuildingResource) {
            BuildingResource br = (BuildingResource)building;
            if (br.isBuildingCollector()) {
                br.setCurrentAmount(node["v"].AsInt);
                br.updateStorage(true);
            } else {
                br.updateStorage(true);
            }
        }
    }

    /// <summary>
    /// Static, and reads the caravan manager of whichever player DataPersistent currently holds as
    /// main. Caravans whose completion time has already passed are skipped entirely, including ID
    /// registration. A resource kart restores its positive g, f and ge amounts. Any other cart is
    /// treated as a chest carrier at cart level 1, with a chest model from tt and cl.
    /// </summary>
    public static void loadCaravans(JSONNode caravansNode) {

        JSONArray caravansArrayNode = caravansNode.AsArray;
        CaravanManager carM = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        for (int i = 0; i < caravansArrayNode.Count; i++) {
            JSONNode caravanNode = caravansArrayNode[i];
            double completeTimeSec = caravanNode["ct"].AsDouble;
			bool isCaravanComplete=SingletonEntity<GlobalTimePlanner>.Instance.isComplete(completeTimeSec);
			if(isCaravanComplete){
				continue;
			}
            int ID = caravanNode["i"].AsInt;
            TID tid = (TID)caravanNode["t"].AsInt;
            bool isLoot = tid == TID.TID_RESOURCE_KART;
            bool isChest = !isLoot;
            if (isLoot) {
                Dictionary<EResource, int> resourceLoot = new Dictionary<EResource, int>();
                // A resource is added to the loot only when its key is present and positive, so
                // zero amounts never appear in the dictionary.
                if (caravanNode["g"] != null) {
                    int goldLoot = caravanNode["g"].AsInt;
                    if (goldLoot > 0) {
                        resourceLoot.Add(EResource.GOLD, goldLoot);
                    }
                }
                if (caravanNode["f"] != null) {
                    int foodLoot = caravanNode["f"].AsInt;
                    if (foodLoot > 0) {
                        resourceLoot.Add(EResource.FOOD, foodLoot);
                    }
                }
                if (caravanNode["ge"] != null) {
                    int gemLoot = caravanNode["ge"].AsInt;
                    if (gemLoot > 0) {
                        resourceLoot.Add(EResource.GEMS, gemLoot);
                    }
                }
                int gold = caravanNode["g"].AsInt;
                int food = caravanNode["f"].AsInt;
                int gem = caravanNode["ge"].AsInt;
                CartModel cartModel = null;
                // The cart level is chosen by which resources it carries. Example: g 120, f 0, ge
                // 0 matches the level whose ContaintGold is true and whose food and gem flags are
                // false. If several levels match, the last one wins; if none match, the model
                // stays null.
                IList<CartModel> allCartTypes = BaseModel<CartModel>.getAllLevelsByTID(tid);
                for (int j = 0; j < allCartTypes.Count; j++) {
                    if (gold > 0 == allCartTypes[j].ContaintGold && 
                        food > 0 == allCartTypes[j].ContaintFood && 
                        gem > 0 == allCartTypes[j].ContaintGem) {
                        cartModel = allCartTypes[j];
                    }
                }
                carM.addCaravan(cartModel, resourceLoot, ID, completeTimeSec);
                AdminID.lastUsedID(ID);

            }
            if (isChest) {
                // The chest type and level come from tt and cl, which getCaravansNode writes only
                // when the cart model has a loot item.
                CartModel cartModel = BaseModel<CartModel>.getByTID(tid, 1);
                TID chestTID=(TID)caravanNode["tt"].AsInt;
                int chestLvl=caravanNode["cl"].AsInt;
                ChestModel chestModel = BaseModel<ChestModel>.getByTID(chestTID, chestLvl);
                carM.addCaravan(cartModel, chestModel.TID, chestModel.Level, ID, completeTimeSec);
                AdminID.lastUsedID(ID);
            }
        }
    }

    public static void loadCaravan() {
    }

    /// <summary>
    /// Writes i, t, h (always "1"), ct, s (current planner time), l, x, y, u (always 0) and,
    /// through buildingDataByType, v for collectors. ct holds the upgrade completion time, or 0
    /// when idle.
    /// </summary>
    protected JSONNode buildingData(Building building) {
        BuildingModel model = building.buildingModel;
        JSONNode node = JSONNode.Parse("{}").AsObject;
        node["i"] = building.getID().ToString();
        node["t"] = ((int)model.TID).ToString();
        node["h"] = 1.ToString();
        double upgradeCompleteTime=0.0;
        if(building.getController().isUpgrading()){
            upgradeCompleteTime=building.getController().getBarHelper().getCompletedTimeSec();
        }
        node["ct"]=upgradeCompleteTime.ToString();
        node["s"]=SingletonEntity<GlobalTimePlanner>.Instance.nowSec().ToString();
        
        int lvl=model.Level;
        // Level 0 marks a building still under creation; loadBuildings turns it back into level 1
        // with isNew set.
        if(building.getController().isCreating()){
            lvl=0;
        }
        node["l"] = lvl.ToString();
        // The AsInt setter stores the coordinates as numbers, where most other fields are written
        // as strings.
        node["x"].AsInt = building.getCell().x;
        node["y"].AsInt = building.getCell().y;
        node["u"].AsInt = 0;
        buildingDataByType(node, building);
        return node;
    }

    /// <summary>
    /// The cast relies on every collector and mine of these four TIDs being a BuildingResource.
    /// </summary>
    protected void buildingDataByType(JSONNode buildingNode, Building building) {
        if (building.buildingModel.TID == TID.TID_BUILDING_FOOD_COLLECTOR || 
            building.buildingModel.TID == TID.TID_BUILDING_GOLD_MINE || 
            building.buildingModel.TID == TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR || 
            building.buildingModel.TID == TID.TID_BUILDING_ANCIENT_GOLD_MINE) {
            BuildingResource resourceBuilding = (BuildingResource)building;
            buildingNode["v"].AsInt = resourceBuilding.getCollector().getAmount();
        }
    }

    /// <summary>
    /// The stored i is parsed but then replaced by a fresh ID from AdminID, so unit IDs are not
    /// kept across loads. t goes through Enum.Parse, which accepts the numeric string written by
    /// getAttackUnitsData as well as an enum name. Units are instantiated only after all have been
    /// collected. If the system already has units sent out, the ones on the move are then
    /// identified.
    /// </summary>
    protected void loadAttackUnits(JSONNode AUFANode, AvaliableUnitsForAttackSys AUFASys) {
        UnitInfoController unitInfoController = new UnitInfoController();
        JSONArray arrayN = AUFANode.AsArray;
        for (int i = 0; i < arrayN.Count; i++) {
            JSONNode n = arrayN[i];

            // int.Parse still throws on a missing or non-numeric i even though the value is
            // overwritten below.
            int ID = int.Parse (n["i"]);
            TID tid = (TID)Enum.Parse(typeof(TID), n["t"]);
            int lvl = n["l"].AsInt;
            ID = AdminID.getNextValidID();
            unitInfoController.addUnitInfo(ID, tid, lvl);
            AdminID.lastUsedID(ID);
        }
        int count = unitInfoController.getCount();
        for (int j = 0; j < count; j++) {
            AUFASys.instantiateUnit(unitInfoController.unitInfos[j].ID, unitInfoController.unitInfos[j].unitTID, unitInfoController.unitInfos[j].level, true);
        }
        //Check if there are units on the move
        if (AUFASys.unitsSentToAttack()) {
            AUFASys.identifyWitchUnitsAreSentToAttack(AUFASys.getMoveInfo());
        }
    }

    /// <summary>
    /// Acts only when exactly one queue entry and exactly one research lab exist; otherwise nothing
    /// is restored. A stored lab ID that differs from the lab on the map throws. The remaining
    /// duration comes from the researched model's UpgradeTimeH converted to seconds, for example 2
    /// hours giving 2 * TimeUtils.HOUR_SEC. The stored ct is the completion time.
    /// </summary>
    protected void loadResearchLabQueue(JSONNode researchLabQ, BattleMap battleMap) {
        JSONArray researchLabs = researchLabQ.AsArray;
        if (researchLabs.Count == 1) { //sould have just one
            IList<Building> rl= battleMap.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB);
            if (rl.Count == 1) {//sould have just one
                ResearchLab researchLab = (ResearchLab)rl[0];
                JSONNode jRL = researchLabs[0];
                int rlID = jRL["i"].AsInt;
                int lvl = jRL["l"].AsInt;
                TID tID = (TID)jRL["t"].AsInt;
                double completTimeSec = jRL["ct"].AsDouble;
                double remainSec=0 ;
                if (rlID != researchLab.getID()) {
                    throw new UnityException("Research lab Ids are not equal");
                } 

                // Unit and spell research share one queue entry; the TID decides which model type
                // is looked up.
                if (TIDExtensions.isUnitTid(tID)) {
                    UnitModel um = BaseModel<UnitModel>.getByTID(tID, lvl);
                    researchLab.setUnitResearching(um);
                    remainSec=um.UpgradeTimeH* TimeUtils.HOUR_SEC;
                } else {
                    SpellModel sm = BaseModel<SpellModel>.getByTID(tID, lvl);
                    researchLab.setSpellResearching(sm);
                    remainSec = sm.UpgradeTimeH * TimeUtils.HOUR_SEC;
                }
                // A planner is created only when none is registered under the lab's ID, so loading
                // twice does not add a second timer.
                if (SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(researchLab.getID()) == null) {
                    SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(
                        researchLab.getID(), remainSec, completTimeSec, new ResearchLabTimeFinish(researchLab));
                }
                researchLab.setResearching(true);
            }

        }
    }

    /// <summary>
    /// aq is an array of per-building unit queues, each with i, tl, ct and q (units with t and l).
    /// rq is one resource production with i, tl, ct and n. Every queued unit gets a fresh ID, so
    /// stored unit IDs are not reused.
    /// </summary>
    protected void loadProductions(JSONNode prodNode, UnitProductionManager UPM) {
        JSONArray prodA = prodNode["aq"].AsArray;
        JSONNode resourceProdN = prodNode["rq"].AsObject;
        bool isFirstTimeLoaded = true;
        int buildingID = 0;
        //Queues
        for (int i = 0; i < prodA.Count; i++) {
            JSONArray unitArray = prodA[i]["q"].AsArray;
            buildingID = prodA[i]["i"].AsInt;
            isFirstTimeLoaded = true;
            for (int j = 0; j < unitArray.Count; j++) {
                JSONNode n = unitArray[j];
                TID unitTID = (TID)n["t"].AsInt;
                int unitLvl = n["l"].AsInt;
                int ID = AdminID.getNextValidID();
                AdminID.lastUsedID(ID);
                // Only the first unit in a building's queue carries the remaining seconds and
                // completion time. Example: a queue of 3 archers adds the first with tl and ct and
                // the other two with -1 and -1.
                if (isFirstTimeLoaded) {
                    isFirstTimeLoaded = false;
                    int remainingSec = prodA[i]["tl"].AsInt;
                    double completeTimeSec = prodA[i]["ct"].AsDouble;
                    UPM.addProduction(buildingID, 1, ID, unitTID, unitLvl, remainingSec, completeTimeSec, false);
                    continue;
                }
                UPM.addProduction(buildingID, 1, ID, unitTID, unitLvl, -1, -1);

            }
        }
        // getProductions writes an empty object when there is no resource production; its n then
        // reads as 0 and nothing is added.
        if (resourceProdN != null) {
            //Resource production
            buildingID = resourceProdN["i"].AsInt;
            int remSec = resourceProdN["tl"].AsInt;
            double completeTimeSec = resourceProdN["ct"].AsDouble;
            int nUnits = resourceProdN["n"].AsInt;
            if (nUnits > 0) {
                // The producing building and produced resource are fixed to the spell house and
                // mana; only the building ID, count and timing come from the JSON.
                UPM.addResourceProduction(buildingID, 1, TID.TID_BUILDING_SPELL_HOUSE, TID.TID_MANA, nUnits, completeTimeSec, remSec);
            }
        }
    }

    /// <summary>
    /// Collects inventory items plus the active items of every category, but writes only unlocked,
    /// non-empty ones. Each entry carries i, t and l, and c when the item wraps another item. ct is
    /// 0 when the item is idle; when it is in use, ct is the planner's completion time and ei lists
    /// the affected entity IDs. This layout is what loadItemInventory reads.
    /// </summary>
    protected JSONNode getItemInventoryNode(ItemInventory itemInventory) {
        List<Item> items = itemInventory.getAllItems();
        Dictionary<EItemCategory, ItemCategory> actItems = itemInventory.getAllActiveItems();
        foreach (KeyValuePair<EItemCategory, ItemCategory> kv in actItems) {
            for (int i = 0; i < kv.Value.getActiveItems().Count; i++) {
                Item item = kv.Value.getActiveItems()[i];
                Debug.Log(item.getTID() + " item is lock " + item.isLock() + " item is Empty " + item.isEmpty());
                items.Add(item);
            }
        }
        JSONNode invNode = JSONNode.Parse("{}");
        JSONArray activeItems = new JSONArray();
        invNode["k"].AsInt = itemInventory.getIndexStartLocked();
        for (int i = 0; i < items.Count; i++) {
            Item item = items[i];
            if (!item.isLock() && !item.isEmpty()) {
                JSONClass cN = new JSONClass();
                cN["i"] = item.getID().ToString();
                cN["t"] = ((int)item._model.TID).ToString();
                cN["l"] = item._model.Level.ToString();
                if (item._model.ContainsItem) {
                    JSONClass containN = new JSONClass();
                    ItemModel m = item.getContainsItemModel();
                    // When no wrapped model is set yet, the best item from the chest's probability
                    // table is chosen for the chest type and level, so the saved file names a
                    // concrete item.
                    if (m == null) {
                        ChestProb chestProb = new ChestProb();
                        TID chestTID = item.getChestTID();
                        int chestLvl = item.getlevel();
                        m = chestProb.getBestItemModel(BaseModel<ChestModel>.getByTID(chestTID, chestLvl));
                    }
                    containN["t"] = ((int)m.TID).ToString();
                    containN["l"] = m.Level.ToString();
                    cN["c"] = containN;
                }
                // Written as 0 first, then replaced for items in use; loadItemInventory treats 0
                // as idle.
                cN["ct"] = 0.ToString();
                if (item.isInUse()) {
                    IItemBehavior behavior=item.getBehavior();
                    TimePlanner tp = behavior.getTimePlanner();
                    cN["ct"] = tp.completeTimeSec.ToString();
                    JSONArray entitiesIDs = new JSONArray();
                    IList<int> entitiesIDsIL=behavior.getAffectedEntitiesID();
                    for (int z = 0; z < entitiesIDsIL.Count; z++) {
                        entitiesIDs.Add(entitiesIDsIL[z].ToString());
                    }
                    cN["ei"] = entitiesIDs;
                }
                activeItems.Add(cN);
            }
        }
        invNode["i"] = activeItems;
        return invNode;
    }

    /// <summary>
    /// Empty slots (TID_NONE) are omitted, so the loaded array is packed and slot positions can
    /// shift.
    /// </summary>
    protected JSONNode getSpellsEquipped(SpellEquipped spellEquipped) {
        JSONArray spells = new JSONArray();
        List<TID> listIDsSpells = spellEquipped.getSpells();
        for (int i = 0; i < listIDsSpells.Count; i++) {
            if (listIDsSpells[i] != TID.TID_NONE) {
                spells.Add(((int)listIDsSpells[i]).ToString());
            }
        }
        return spells;
    }

    /// <summary>
    /// One object per researched type, with the type as an integer string and its level; the order
    /// follows the research dictionary.
    /// </summary>
    protected JSONNode getReserachInfo(ResearchInfo researchInfo) {
        JSONArray researches = new JSONArray();
        foreach (KeyValuePair<TID, int> kv in researchInfo.getAllResearch()) {
            TID tid = kv.Key;
            int level = kv.Value;
            JSONNode n = JSONNode.Parse("{}");
            n["t"] = tid.ToStringAsInt();
            n["l"] = level.ToString();
            researches.Add(n);
        }
        return researches;
    }

    /// <summary>
    /// Every building on the map is serialized through buildingData, in the map's listing order.
    /// </summary>
    protected JSONNode getBuildingsNode(BattleMap battleMap) {
        JSONArray buildingsArray = new JSONArray();
        IList<Building> buildings = battleMap.getAllBuidings();
        foreach (Building building in buildings) {
            buildingsArray.Add(buildingData(building));
        }
        return buildingsArray;
    }

    /// <summary>
    /// Reads obstacles from the BattleMap singleton; each is converted by getJSONNodeOf.
    /// </summary>
    protected JSONNode getEnvEntitiesNode(BattleMap battleMap) {
        JSONArray envsArray = new JSONArray();
        IList<EnvironmentEntity> entitiesEnvs = Singleton<BattleMap>.Instance.getEnvEntities();
        foreach (EnvironmentEntity envE in entitiesEnvs) {
            envsArray.Add(getJSONNodeOf(envE));
        }
        return envsArray;
    }
    /// <summary>
    /// Writes i, t, x, y and ct, where ct is the removal completion time or 0. No level is written;
    /// loadEnvEntities always uses level 1.
    /// </summary>
    protected JSONNode getJSONNodeOf(EnvironmentEntity envEntity) {
        JSONNode envEntityNode = JSONNode.Parse("{}").AsObject;
        EnvironmentModel envModel = envEntity.envModel;
        BattleMapEntityController controller = envEntity.getController();
        envEntityNode["i"] = envEntity.getID().ToString();
        envEntityNode["t"] = ((int)envModel.TID).ToString();
        envEntityNode["x"] = envEntity.cell.x.ToString();
        envEntityNode["y"] = envEntity.cell.y.ToString();
        double remTimeRemove=0.0;
        if(controller.isRemoving()){
            remTimeRemove=controller.getBarHelper().getCompletedTimeSec();
        }
        envEntityNode["ct"]=remTimeRemove.ToString();
        return envEntityNode;
    }

    /// <summary>
    /// Writes i, t, l, x, y, tr and ct per trap, where tr is "1" for a trap that is not alive and
    /// ct is the upgrade completion time or 0.
    /// </summary>
    protected JSONNode getTrapsNode(BattleMap battleMap) {
        JSONArray trapsNode = new JSONArray();
        foreach (Trap trap in Singleton<BattleMap>.Instance.getAllTraps()) {
            JSONNode trapNode = JSONNode.Parse("{}").AsObject;
            TrapModel trapModel = trap.trapModel;
            BattleMapEntityController controller = trap.getController();
            trapNode["i"] = trap.getID().ToString();
            trapNode["t"] = ((int)trapModel.TID).ToString();
            trapNode["l"] = trapModel.Level.ToString();
            trapNode["x"] = trap.cell.x.ToString();
            trapNode["y"] = trap.cell.y.ToString();
            trapNode["tr"] = trap.isAlive() ? "0" : "1";
            double upgradeTimeRemainigSec=0.0;
            if(controller.isUpgrading()){
                upgradeTimeRemainigSec=controller.getBarHelper().getCompletedTimeSec();
            }
            trapNode["ct"]=upgradeTimeRemainigSec.ToString();
            trapsNode.Add(trapNode);
        }
        return trapsNode;
    }

    /// <summary>
    /// With no caravan manager, a message is logged and an empty array is returned. Only occupied
    /// slots are written, each with i, t and ct. g, f and ge are added when the cart carries
    /// resources, and tt and cl when it carries a loot item, matching the two branches of
    /// loadCaravans.
    /// </summary>
    protected JSONNode getCaravansNode() {
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM () == null) {
			Debug.Log("Caravans not saved because you are not in village "+
				Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM ());
		}
        IList<CaravanSlot> slotCaravans = new List<CaravanSlot>();
        CaravanManager carMan = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        if (carMan != null) {
            CaravanManager carM = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
            if (carM != null) {
				slotCaravans=carM.getCaravanSlots();
			}
        }
        JSONArray caravansArrayNode = JSONNode.Parse("[]").AsArray;
        for (int i = 0; i < slotCaravans.Count; i++) {
            CaravanSlot slot = slotCaravans[i];
			bool continueIter=true;
			if(!slot.occupy){
				continueIter=false;
			}
            // Free slots are skipped, so array positions do not correspond to slot numbers.
            if (!continueIter) { 
                continue;
            }
            Caravan c = slot.caravan;
            string ID = c.getID().ToString();
            TimePlanner tp = c.getTimePlanner();
            CartModel cm = c._model;
            JSONNode caravanN = JSONNode.Parse("{}");
            caravanN["i"] = ID;
            caravanN["t"] = ((int)cm.TID).ToString();
            caravanN["ct"] = tp.completeTimeSec.ToString();
            if (cm.containsResource()) {
                string goldLoot = c.getResourceLoot(EResource.GOLD).ToString();
                string foodLoot = c.getResourceLoot(EResource.FOOD).ToString();
                string gemLoot = c.getResourceLoot(EResource.GEMS).ToString();
                caravanN["g"] = goldLoot;
                caravanN["f"] = foodLoot;
                caravanN["ge"] = gemLoot;
            }
            if (!string.IsNullOrEmpty(cm.LootItem)) {
                TID chestTID = c.getTreasure();
                int chestLevel = c.getTreasureLevel();
                caravanN["tt"] = chestTID.ToStringAsInt();
                caravanN["cl"] = chestLevel.ToString();
            }
            caravansArrayNode.Add(caravanN);
        }
        return caravansArrayNode;
    }

    /// <summary>
    /// The enemy's stored gold and food are spread over the storage buildings just loaded, so they
    /// must run after loadBattleMap. int.Parse throws when either value is missing.
    /// </summary>
    protected void distributeAttackScoutCurResources(JSONNode playerInfoNode) {
        string gold = playerInfoNode["g"].Value;
        string food = playerInfoNode["f"].Value;
        Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(EResource.GOLD, int.Parse(gold));
        Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(EResource.FOOD, int.Parse(food));
    }

    /// <summary>
    /// Iterates the main player's current units and writes ID, type as an integer string, and
    /// level; loadAttackUnits reads this layout but assigns new IDs.
    /// </summary>
    protected JSONNode getAttackUnitsData() {
        JSONArray unitArray = new JSONArray();
        AvaliableUnitsForAttackSys AUFA = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();
        IIterator it = AUFA.getCurUnitsIter();
        while (it.hasNext()) {
            JSONNode n = JSONNode.Parse("{}").AsObject;
            UnitInfoController.UnitInfo info=(UnitInfoController.UnitInfo)it.next ();
            int ID = info.ID;
            TID tid = info.unitTID;
            int level = info.level;
            n["i"] = ID.ToString();
            n["t"] = ((int)tid).ToString();
            n["l"] = level.ToString();
            unitArray.Add(n);
        }
        return unitArray;
    }

    /// <summary>
    /// Mirror of loadQuestSys. r is left empty when there is no quest round, d is the history's
    /// selected index, and c is the first condition's value of the current quest only when d is
    /// non-negative, else "0".
    /// </summary>
    public static JSONNode getQuestStateNode(QuestSys questSys) {
        JSONNode node =new JSONClass();
        JSONNode qR = new JSONArray();
        QuestGuyHistory qGH = questSys.getQuestGuyHistory();
        int selIndx = 0;
        if (qGH.questRound != null) {
            for (int i = 0; i < qGH.questRound.Length; i++) {
                JSONNode quest  = new JSONClass();
                quest["t"]= qGH.questRound[i].TID.ToStringAsInt() ;
                quest["l"]= qGH.questRound[i].Level.ToString();
                qR.Add(quest);
            }
        }
        selIndx=  qGH.selIndx;
        node["d"] = selIndx.ToString();
        node["ct"]= qGH.nextQuestAvaliable.ToString();
        node["c"]=(selIndx>=0)? questSys.getCurQuest().getConditions()[0].getValue().ToString():"0";
        node["r"]= qR;
        return node;
    }

    /// <summary>
    /// Writes the same four keys that loadBattleMap reads: e, t, b and du.
    /// </summary>
    protected JSONNode getBattleMapNode(BattleMap battleMap,bool isVillage) {
        JSONNode battleMapN = JSONNode.Parse("{}");
        battleMapN["e"] = getEnvEntitiesNode(battleMap);
        battleMapN["t"] = getTrapsNode(battleMap);
        battleMapN["b"] = getBuildingsNode(battleMap);
        battleMapN["du"] = getDefenseUnits(Singleton<BattleMap>.Instance);
        return battleMapN;
    }

    /// <summary>
    /// Writes one entry only when exactly one lab exists and it is researching or paused. l is the
    /// player's current research level for the type, not the level of the model being researched;
    /// loadResearchLabQueue uses it to pick the model whose upgrade time gives the duration. ct is
    /// the completion time from the lab's planner.
    /// </summary>
    protected JSONNode getResearchLabQueue(BattleMap battleMap) {
        JSONArray rlQ = new JSONArray();
        IList<Building> researchLabs= battleMap.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB);
        if (researchLabs.Count == 1) {
            ResearchLab researchLab =(ResearchLab)researchLabs[0];
            if (researchLab.isResearchingOn() || researchLab.isResearchPaused()) {
                JSONNode rlN = JSONNode.Parse("{}").AsObject;
                rlN["i"] = researchLab.getID().ToString();
                if (researchLab.getUnitResearching() != null) {
                    UnitModel um = researchLab.getUnitResearching();
                    rlN["l"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(um.TID);
                    rlN["t"] =((int)(um.TID)).ToString();
                } else {
                    SpellModel sm = researchLab.getSpellResearching();
                    rlN["l"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(sm.TID);
                    rlN["t"] = ((int)(sm.TID)).ToString();
                }
                // Looked up by the lab's ID, the same key loadResearchLabQueue registers the
                // planner under.
                TimePlanner tp =SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(researchLab.getID());
                rlN["ct"]=tp.completeTimeSec.ToString();
                rlQ.Add(rlN);
            }
        }
        return rlQ;
    }

    /// <summary>
    /// Each unit production becomes an aq entry with i, tl (remaining seconds per unit), ct (first
    /// unit's completion time) and q. tl and ct are truncated to whole seconds. q holds one element
    /// per queued unit, using IDs found in the production's unit info controller. Only the first
    /// resource production is written, as rq; further ones are not saved. With none, rq stays an
    /// empty object.
    /// </summary>
    private JSONNode getProductions(UnitProductionManager UPM) {
        IList<Productions.Production> productions = UPM.getAllProductions();
        JSONNode productionN = JSONNode.Parse("{}").AsObject;
        JSONArray productinArray = new JSONArray();
        JSONNode resourceProdN = JSONNode.Parse("{}").AsObject;
        bool first = true;
        bool firstResourceProd = true;
        for (int i = 0; i < productions.Count; i++) {
            Productions.Production prod = productions[i];
            first = true;
            JSONNode nbuilding = JSONNode.Parse("{}").AsObject;
            nbuilding["i"] = prod.buildingID.ToString();
            JSONArray unitsArray = new JSONArray();
            if (prod.isUnitProdution()) {
                Productions.UnitProduction uP = (Productions.UnitProduction)prod;
                IIterator uPHIt = uP.getUnitPrototypeHelper().getUnitPrototypesIter();
                UnitInfoController uIC = uP.getUnitInfoController();
                if (first) {
                    nbuilding["tl"] =((int)uP.getTimeProtoypeInProgress().remainingSecPerUnit).ToString();
                    nbuilding["ct"] =((int)uP.getTimeProtoypeInProgress().completeTimeFirstUnit).ToString();
                    first = false;
                }
                while (uPHIt.hasNext()) {
                    UnitPrototypeHelper.UnitPrototype uPH = (UnitPrototypeHelper.UnitPrototype)uPHIt.next();
                    int nUnits = uPH.nUnits;
                    TID tid = uPH.tid;
                    int unitLvl = uPH.unitLevel;
                    // The post-decrement runs the body exactly nUnits times. Example: a prototype
                    // with 3 units writes 3 entries with the same t and l.
                    while (nUnits-- > 0) {
                        UnitInfoController.UnitInfo uI = uIC.findAnyUnitInfo(tid, unitLvl);
                        // A unit with no matching info is logged and left out, so the saved queue
                        // can hold fewer units than the prototype count.
                        if (uI == null) {
                            Debug.LogWarning("Unit production wrong. Check while units are not loaded into the queue");
                            continue;
                        }
                        JSONClass nUnitInfo = JSONNode.Parse("{}").AsObject;
                        nUnitInfo["i"] = uI.ID.ToString();
                        nUnitInfo["t"] = ((int)tid).ToString();
                        nUnitInfo["l"] = unitLvl.ToString();
                        unitsArray.Add(nUnitInfo);
                    }
                }
                nbuilding["q"] = unitsArray;
                productinArray.Add(nbuilding);
            } else {
                Productions.ResourceProduction rP = (Productions.ResourceProduction)prod;
                if (firstResourceProd) {
                    firstResourceProd = false;
                    nbuilding["n"] = rP.nResourceUnits.ToString();
                    nbuilding["tl"] =((int)rP.remainingSec).ToString();
                    nbuilding["ct"] = ((int)rP.completeTime).ToString();
                    resourceProdN = nbuilding;
                }
            }
        }
        productionN["aq"] = productinArray;
        productionN["rq"] = resourceProdN;
        return productionN;
    }

    /// <summary>
    /// Each regular or PVE defense army building writes i, t (its unit type) and is (IDs of the
    /// units it holds). l is written only for PVE armies. loadDefenseUnits uses only the count of
    /// is and takes the level from research info instead.
    /// </summary>
    private JSONNode getDefenseUnits(BattleMap battleMap) {
        IList<Building> buildings = battleMap.getAllBuidings();
        JSONArray defUnitsA = new JSONArray();
        for (int i = 0; i < buildings.Count; i++) {
            if (buildings[i].buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY || buildings[i].buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY) {
                DefenseArmy da = (DefenseArmy)buildings[i];
                JSONNode daStateN = JSONNode.Parse("{}").AsObject;
                JSONArray units = new JSONArray();
                daStateN["i"] = da.getID().ToString();
                daStateN["t"] = da.getUnitModel().TID.ToStringAsInt();
                if (da.buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY) {
                    daStateN["l"] = da.getUnitModel().Level.ToString();
                }
                IList<Unit> lU = da.getHoldedUnits();
                for (int k = 0; k < lU.Count; k++) {
                    units.Add(lU[k].getID().ToString());
                }
                daStateN["is"] = units;
                defUnitsA.Add(daStateN);
            }
        }
        return defUnitsA;
    }

    /// <summary>
    /// Finds each army by its stored building ID, so the buildings must already be on the map. The
    /// unit level comes from the research info of the player owning the battle map. Each entry in
    /// is gets a new ID that is always recorded on the army. The unit itself is created only when
    /// the army building is neither being created nor upgraded. Example: 4 stored IDs on an
    /// upgrading army record 4 IDs but create no units.
    /// </summary>
    private void loadDefenseUnits(JSONNode defenseUnitsNode, BattleMap battleMap) {
        jsonManager.onUnitsStartLoading ();
        JSONArray defUnitsA = defenseUnitsNode.AsArray;
        for (int i = 0; i < defUnitsA.Count; i++) {
            JSONNode daStateN = defUnitsA[i];
            JSONArray units = daStateN["is"].AsArray;
            int ID = daStateN["i"].AsInt;
            TID unitTID = (TID)daStateN["t"].AsInt;
            DefenseArmy da = (DefenseArmy)Singleton<EntityManager>.Instance.getEntityFromID(ID);
            int lvl = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getReserachInfo().getLevel(unitTID);

            da.setUnitModel(BaseModel<UnitModel>.getByTID(unitTID, lvl));
            bool isInConstruction = da.getController().isCreating() || da.getController().isUpgrading();
            for (int k = 0; k < units.Count; k++) {
                int unitID = AdminID.getNextValidID();
                da.getUnitIDs().Add(unitID);
                if (!isInConstruction) {
                    da.createUnit(unitID);
                }
                AdminID.lastUsedID(unitID);
            }
        }
        jsonManager.onUnitsWereLoaded ();
    }

    /// <summary>
    /// Only the village starts the global planner from the server time s and seeds the
    /// deterministic random generator with 0; other scenes leave both untouched.
    /// </summary>
    protected void loadMetaGameState(JSONNode metaGameState) {
        if (Singleton<SceneManager>.Instance.isVillage()) {
            double serverTimeSec = metaGameState["s"].AsDouble;
            Utils.initDeterministicRandom(0);
            SingletonEntity<GlobalTimePlanner>.Instance.startWithServerTimeSec(serverTimeSec);
        }
    }
		
	/// <summary>
	/// Writes the format marker vp as "4.00" and s and sd as "0"; loadMetaGameState reads only s.
	/// </summary>
	protected JSONNode getMetaGameState() {
        JSONNode metaGameState = JSONNode.Parse("{}").AsObject;
        metaGameState["vp"] = ("4.00");
        metaGameState["s"] = ("0");
        metaGameState["sd"] = ("0");
        return metaGameState;
    }

    /// <summary>
    /// Order matters here. Research, captures, spells, replays and quests fill fresh systems, and
    /// then the Player is built and registered as main. Only after that does the base load, because
    /// loadBuildings credits XP to the main player. The research lab queue needs the lab building,
    /// so it also follows the base. Gold, food and mana are set only after the base is loaded, just
    /// before being distributed among storages.
    /// </summary>
    protected void loadMainPlayerGameState(JSONNode gameState) {
        JSONNode playerInfoNode = gameState["pi"];
        string gold = playerInfoNode["g"].Value;
        string food = playerInfoNode["f"].Value;
        string gems = playerInfoNode["ge"].Value;
        string maxBuilders = playerInfoNode["b"].Value;
        string mana = playerInfoNode["ma"].Value;
        string xp = playerInfoNode["xp"].Value;
        string level = playerInfoNode["l"].Value;
        Player.PlayerInfo playerInfo = getPlayerInfo(gameState["pi"]);
        ResourceManager resM = new ResourceManager();
        //res
        resM.setCurrentValue(EResource.GEMS, int.Parse(gems));
        resM.setMaxValue(EResource.BUILDER, int.Parse(maxBuilders));
        resM.setCurrentValue(EResource.BUILDER, int.Parse(maxBuilders));
        // The stored xp is progress within the current level. Example: level 3 with xp 40 gives
        // getAcumXP(2) + 40 as total experience; getPlayerGameState subtracts getAcumXP(level - 1)
        // to reverse this.
        int xpVal = PowerLevelExperienceModel.getAcumXP(int.Parse(level) - 1) + int.Parse(xp);
        resM.setCurrentValue(EResource.EXPERIENCE, xpVal);

        AvaliableUnitsForAttackSys attackUFAS = new AvaliableUnitsForAttackSys();
        AvaliableUnitsForScoutSys scoutUFAS = new AvaliableUnitsForScoutSys();
        AvaliableManaForAttackSys manaUFAS = new AvaliableManaForAttackSys();
		QuestSys questSys = new QuestSys();
        ReplaySys replaySys = new ReplaySys();
        CaravanManager caravanM = new CaravanManager(6, 3, 5f, 2f);

        // On a reload the previous main player's big-map move info and sent-units state are copied
        // into the new systems, so armies and scouts already travelling stay attached.
        if (!Singleton<SceneManager>.Instance.isLoadingForTheFirstTime()) {
            //hhuge hack Don't hate me!
            BigMapUnitMoveInfo attackMoveInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().getMoveInfo();
            BigMapUnitMoveInfo scoutMoveInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys().getMoveInfo();
            attackUFAS.setBigMapMoveInfo(attackMoveInfo);
            scoutUFAS.setBigMapMoveInfo(scoutMoveInfo);
            attackUFAS.setUnitsSentToAttack(Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().areUnitsInstantiated());
            // This call runs after the one above, so the flag ends up as the previous system's
            // unitsSentToAttack() value.
            attackUFAS.setUnitsSentToAttack(Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().unitsSentToAttack());
            //end hack
        }

        ItemInventory itemInv = new ItemInventory();
        SpellEquipped spellEquipped = new SpellEquipped();
        ResearchInfo researchInfo = new ResearchInfo();

        JSONNode researchInfoN = gameState["ri"];
        loadResearchInfo(researchInfoN, researchInfo);

        CaptureManager captures = new CaptureManager();
        JSONNode captureN = gameState["pves"];
        loadCaptureManager(captureN, captures);

        JSONNode spellEpN = gameState["se"];
        loadSpellsEquipped(spellEpN, spellEquipped);

        JSONNode replayLogs = gameState["ry"];
        loadReplays(replayLogs, replaySys);

        JSONNode questDataN = gameState["qst"];
        // Quest data that throws while loading is ignored, leaving a fresh QuestSys with no
        // accepted quest and no history.
        if (questDataN != null && !string.IsNullOrEmpty(questDataN.ToString())) {
            try {
                loadQuestSys(questDataN, questSys);
            } catch (Exception) {

            }
        }

        Player player = new Player(playerInfo, attackUFAS, scoutUFAS, manaUFAS, questSys, itemInv, spellEquipped, researchInfo, resM, replaySys, caravanM,captures);
        // Registered before the base and caravans load, because those loaders reach the player
        // through DataPersistent.getMainPlayer().
        Singleton<DataPersistent>.Instance.setPlayer(player, true);
        // Level and in-level XP are also stored on the player info, next to the total experience
        // set in the resource manager.
        player.getPlayerInfo().setPlayerLevel(int.Parse(level));
        player.getPlayerInfo().setPlayerXP(int.Parse(xp));

        JSONNode battleMapNode = gameState["bm"];
        loadMainPlayerBase(battleMapNode);

        JSONNode caravansNode = gameState["c"];
        loadCaravans(caravansNode);

        JSONNode attackUnitsData = gameState["au"];
        // Runs before population is set, because population is taken from the housing space of
        // these units.
        loadAttackUnits(attackUnitsData, attackUFAS);

        JSONNode itemInvNode = gameState["ii"];
        loadItemInventory(itemInvNode, itemInv);

        JSONNode productionQueueN = gameState["pq"];
        loadProductions(productionQueueN, Singleton<UnitProductionManager>.Instance);

        JSONNode researchLabQN = gameState["rq"];
        loadResearchLabQueue(researchLabQN, Singleton<BattleMap>.Instance);

        // Set from the strings read at the start of the method; int.Parse throws on a missing
        // value.
        resM.setCurrentValue(EResource.GOLD,int.Parse(gold));
        resM.setCurrentValue(EResource.FOOD, int.Parse(food));
        resM.setCurrentValue(EResource.MANA, int.Parse(mana));
        resM.setCurrentValue(EResource.POBLATION, attackUFAS.getHousingSpaceAllUnits());
        // Spreads each total over the storage buildings loaded above.
        resM.distributeResourcesAmountStorages(EResource.GOLD);
        resM.distributeResourcesAmountStorages(EResource.FOOD);
        resM.distributeResourcesAmountStorages(EResource.MANA);
    }

    /// <summary>
    /// Loads the base with the village flag; loadBattleMap reads the same keys for both player
    /// kinds.
    /// </summary>
    protected void loadMainPlayerBase(JSONNode battleMapNode) {
        loadBattleMap(battleMapNode, true);
    }

    private Player.PlayerInfo getPlayerInfo(JSONNode playerInfoNode) {
        return new Player.PlayerInfo(playerInfoNode);
    }

    /// <summary>
    /// In a replay the log wraps the defender's state under dgs, which is unwrapped before reading,
    /// while the untouched node is kept for the replay log. The enemy player is built with only its
    /// info and research and is registered as non-main. Its gold and food are then spread over its
    /// loaded storages. In an attack, the main player's recorder is switched on and a replay log is
    /// prepared from the received state.
    /// </summary>
    protected void loadEnemyPlayerGameState(JSONNode gameState) {
        JSONNode gameStateLogN =gameState;
        if (Singleton<SceneManager>.Instance.isReplay()) {
            //Get the recorded copy of the root GS in the replay Log
            gameState = gameState["dgs"];
        }
        Player.PlayerInfo pInfo = getPlayerInfo(gameState["pi"]);
        ResearchInfo researchInfo = new ResearchInfo();
        JSONNode researchInfoN = gameState["ri"];
        loadResearchInfo(researchInfoN, researchInfo);

        Player player = new Player(pInfo, null, null, null, null, null, null, researchInfo, null, null, null,null);
        Singleton<DataPersistent>.Instance.setPlayer(player, false);
        JSONNode battleMapNode = gameState["bm"];
        loadBattleMap(battleMapNode, false);
        JSONNode playerInfoNode = gameState["pi"];
        distributeAttackScoutCurResources(playerInfoNode);
        if (Singleton<SceneManager>.Instance.isAttack()) {
            Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().setMediaRecorder(true);
            prepareReplayLog(gameStateLogN, Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys());
        }
    }

    /// <summary>
    /// Builds the log that the recorder starts from. i is a new ID from AdminID. ex is the expiry:
    /// current planner time plus the configured REPLAY_EXPIRES_DAYS converted with DAY_SEC. ai.pi
    /// holds the attacker's info with current resources. dgs holds a copy of the defender's state
    /// without the sections only a main player has. bi starts an empty battle record with -1 times,
    /// zero resources and empty arrays.
    /// </summary>
    private void prepareReplayLog(JSONNode playerState, ReplaySys replaySys) {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        JSONNode node = JSONNode.Parse("{}").AsObject;
        node["i"] = AdminID.getNextValidID().ToString();
        node["ex"] = ((int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + (BaseModel<GlobalsModel>.FindByName("REPLAY_EXPIRES_DAYS", 1).NumberValue*TimeUtils.DAY_SEC)).ToString();
        node["ai"]["pi"] = player.getPlayerInfo().getData();
        node["ai"]["pi"]["ma"] = player.getResourceM().getCurrentValue(EResource.MANA).ToString();
        node["ai"]["pi"]["g"] = player.getResourceM().getCurrentValue(EResource.GOLD).ToString();
        node["ai"]["pi"]["f"] = player.getResourceM().getCurrentValue(EResource.FOOD).ToString();
        node["ai"]["pi"]["ge"] = player.getResourceM().getCurrentValue(EResource.GEMS).ToString();
        node["ai"]["pi"]["b"] = player.getResourceM().getMaxValue(EResource.BUILDER).ToString();
        node["ai"]["pi"]["ma"] = player.getResourceM().getCurrentValue(EResource.MANA).ToString();
        node["ai"]["pi"]["xp"] = player.getResourceM().getCurrentValue(EResource.EXPERIENCE).ToString();
        // Copied by serializing and reparsing, so removing keys from the copy leaves the loaded
        // state untouched.
        JSONNode child = JSONNode.Parse(playerState.ToString()).AsObject;
        child.Remove("pq");
        child.Remove("rq");
        child.Remove("au");
        child.Remove("qst");
        child.Remove("se");
        child.Remove("ii");
        child.Remove("ry");
        child.Remove("pves");
        child.Remove("c");
        node["dgs"] = child;
        JSONNode node3 = JSONNode.Parse("{}").AsObject;
        node["bi"] = node3;
        node3["ts"]["st"] = "-1";
        node3["ts"]["ct"] = "-1";
        node3["r"]["g"] = "0";
        node3["r"]["f"] = "0";
        node3["d"] = "0";
        node3["ai"] = new JSONArray();
        node3["sq"] = new JSONArray();
        replaySys.getMediaRecorder().createReplayLog(node);
    }

    /// <summary>
    /// The whole received node is the recorded log; it is handed to the replay system before
    /// loadEnemyPlayerGameState reads its dgs part.
    /// </summary>
    private void loadReplayLog(JSONNode gameState, ReplaySys replaySys) {
        ReplayLog replayLog = new ReplayLog(gameState);
        replaySys.aboutToPlayReplay(replayLog);
    }

    /// <summary>
    /// Builds the object that loadMainPlayerGameState reads back. pi combines the player info data
    /// with current resources, builders and XP relative to the current level. Example: total XP 500
    /// at a level whose accumulated threshold getAcumXP(level - 1) is 450 is saved as "50". The
    /// base map, production queues and research lab queue are read from the global singletons
    /// rather than from the passed player.
    /// </summary>
    public JSONNode getPlayerGameState(Player player) {
        JSONNode metaGameState = getMetaGameState();
        Player.PlayerInfo playerInfo = player.getPlayerInfo();
        ResourceManager resourceM = player.getResourceM();
        JSONNode playerInfoN = playerInfo.getData();
        playerInfoN["g"] = resourceM.getCurrentValue(EResource.GOLD).ToString();
        playerInfoN["f"] = resourceM.getCurrentValue(EResource.FOOD).ToString();
        playerInfoN["ge"] = resourceM.getCurrentValue(EResource.GEMS).ToString();
        playerInfoN["b"] = resourceM.getMaxValue(EResource.BUILDER).ToString();
        playerInfoN["ma"] = resourceM.getCurrentValue(EResource.MANA).ToString();
        playerInfoN["xp"] = (resourceM.getCurrentValue(EResource.EXPERIENCE) - PowerLevelExperienceModel.getAcumXP(playerInfo.getPlayerLevel() - 1)).ToString();
        JSONNode attackUnitsArray = new JSONArray();
        JSONNode questState = new JSONClass();
            attackUnitsArray = getAttackUnitsData();
            questState = getQuestStateNode(player.getQuestSys());
        JSONNode itemInv = getItemInventoryNode(player.getItemInventory());
        JSONNode spellsEp = getSpellsEquipped(player.getSpellEquipped());
        JSONNode researchInfo=getReserachInfo(player.getReserachInfo());
        JSONNode battleMapNode = getBattleMapNode(Singleton<BattleMap>.Instance, true);
        JSONNode productionQueue = getProductions(Singleton<UnitProductionManager>.Instance);
        JSONNode researchLabQueue = getResearchLabQueue(Singleton<BattleMap>.Instance);
        JSONNode player_DataN = JSONNode.Parse("{}").AsObject;
        player_DataN["meta"] = metaGameState;
        player_DataN["pi"] = playerInfoN;
        player_DataN["au"] = attackUnitsArray;
        player_DataN["qst"] = questState;
        player_DataN["se"] = spellsEp;
        player_DataN["ii"] = itemInv;
        player_DataN["ri"] = researchInfo;
        player_DataN["bm"] = battleMapNode;
        player_DataN["pq"] = productionQueue;
        player_DataN["rq"] = researchLabQueue;
        player_DataN["c"] = getCaravansNode();
        return player_DataN;
    }

    /// <summary>
    /// Loads one big-map sector from i (cell ID), t (sector type) and n (saved nodes) into a buffer
    /// of 225 node infos. When loading from index 0, the sector's deterministic environment is
    /// generated first. For a sector that is not closed, each node in n[fromIndx .. fromIndx +
    /// count) either overwrites the info at a position the generated environment already took, or
    /// fills the next free slot. Example: 10 taken positions and 2 new nodes fill slots 10 and 11,
    /// so 12 slots are passed. For a closed sector no nodes are read and the full buffer length is
    /// passed.
    /// </summary>
    public void loadBigMapNodesState(JSONNode cellIDState, int fromIndx, int count, BigMap bigMap) {
        JSONArray nodesInCellArray = cellIDState["n"].AsArray;
        int cellID = cellIDState["i"].AsInt;
        TID tid = (TID)cellIDState["t"].AsInt;
        BigMapSectorModel sectorM = BaseModel<BigMapSectorModel>.getByTID(tid, 1);
        int indx;
        BigMapNodeInfo[] nodeInfos = new BigMapNodeInfo[225];
        BigMapSectorHelper helper = new BigMapSectorHelper(cellID, nodeInfos, sectorM);
        int topIndex = nodeInfos.Length;
        //Generate first honey pot stuff permanent
        if (fromIndx == 0) {
            helper.generateDeterministicEnv();
        }

        if (!sectorM.isClosed()) {
            //Sector already open
            IDictionary<Point, int> openSecTakenPos = helper.getOpenSecEnvIndxTaken();
            // Free slots start right after the entries the environment occupied, as counted by the
            // taken-position map.
            indx = openSecTakenPos.Count;
            for (int k = 0; k < count; k++) {
                JSONClass bigMapNode = nodesInCellArray[k + fromIndx].AsObject;
                JSONClass obstacleName = bigMapNode["m"].AsObject;
                Point point = new Point(int.Parse(obstacleName["x"]), int.Parse(obstacleName["y"]));
                BigMapNodeInfo nodeInfo =null;
                int indTaken =0;
                bool taken=openSecTakenPos.TryGetValue(point,out indTaken);
                if(taken){
                    nodeInfo=nodeInfos[indTaken];
                }else{
                    nodeInfos[indx]=new BigMapNodeInfo();
                    nodeInfo=nodeInfos[indx];
                }
                setBigMapNodeInfoFromJSON(nodeInfo, bigMapNode);
                // The free-slot index advances only for new positions, so overwritten environment
                // entries do not use up a slot.
                if(!taken){
                    indx++;
                }
            }
            topIndex=indx;
        }
        bigMap.getGraph().addNodeInfosBatch(nodeInfos, cellID, topIndex);
    }

    /// <summary>
    /// The battle map's owner is updated and meta state loaded before branching. Only the village,
    /// scout or attack, and replay scenes load anything. In a replay the log is registered with the
    /// main player's replay system before the enemy state inside it is loaded.
    /// </summary>
    public void loadPlayerGameState(JSONNode gameState) {
        SceneManager sceneM=Singleton<SceneManager>.Instance;
        bool isVillage = sceneM.isVillage();
        bool isAttack = sceneM.isAttack();
        bool isScout = sceneM.isScout();
        bool isReplay = sceneM.isReplay();
        Singleton<DataPersistent>.Instance.updatePlayerOfTheBattleMap(isVillage);
        JSONNode metaGameState = gameState["meta"];
        loadMetaGameState(metaGameState);
        if (isVillage) {
            loadMainPlayerGameState(gameState);
        } else if (isScout || isAttack) {
            loadEnemyPlayerGameState(gameState);
        } else if (isReplay) {
            loadReplayLog(gameState, Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys());
            loadEnemyPlayerGameState(gameState);
        }
    }
   
    /// <summary>
    /// Move-base nodes and environment nodes are left out, so only other node kinds are saved for
    /// the sector.
    /// </summary>
    public JSONNode getBigMapNodesCellIDState(IList<BigMapNodeInfo> cellIdNodes) {
        JSONArray bigMapNodeArray = new JSONArray();
        for (int j = 0; j < cellIdNodes.Count; j++) {
            if (cellIdNodes[j].model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE && !cellIdNodes[j].model.isEnv() ) {
                JSONNode nodeState = getBigMapGNState(cellIdNodes[j]);
                bigMapNodeArray.Add(nodeState);
            }
        }
        return bigMapNodeArray;
    }

    /// <summary>
    /// The sector is marked closed when the number of saved nodes equals tiles per column times
    /// tiles per row, otherwise open. On load, a closed sector's node list is not read, and an open
    /// one's is.
    /// </summary>
    public JSONNode getBigMapCellIDState(int cellID) {
        JSONNode bigMapCellIDNode = JSONNode.Parse("{}");
        JSONNode nodesN=getBigMapNodesCellIDState(Singleton<BigMap>.Instance.getGraph().getNodeInfosInCellID(cellID));
        bool allNodesBuild= nodesN.Count== Constants.BIG_MAP_SECTOR_TILES_PER_COL * Constants.BIG_MAP_SECTOR_TILES_PER_ROW;
        bigMapCellIDNode["i"] =(cellID).ToString();
        bigMapCellIDNode["t"] =(allNodesBuild)?TID.TID_CLOSED_SECTOR_01.ToStringAsInt():TID.TID_OPEN_SECTOR_01.ToStringAsInt();
        bigMapCellIDNode["n"] = nodesN;
        Debug.Log("cellID :"+cellID+":\n"+bigMapCellIDNode);
        return bigMapCellIDNode;
    }

    /// <summary>
    /// Writes the keys that setBigMapNodeInfoFromJSON reads. The shield, fire and dead completion
    /// times and the online and under-attack values are truncated to int on save, while online and
    /// under-attack are read back as doubles.
    /// </summary>
    protected JSONNode getBigMapGNState(BigMapNodeInfo nodeInfo) {
        JSONClass bigMapNodeNode = new JSONClass().AsObject;
        bigMapNodeNode["_id"] = nodeInfo.ID.ToString();
        bigMapNodeNode["t"] = nodeInfo.model.TID.ToStringAsInt();
        bigMapNodeNode["m"]["x"] = nodeInfo.cell.x.ToString();
        bigMapNodeNode["m"]["y"] = nodeInfo.cell.y.ToString();
        bigMapNodeNode["n"] = nodeInfo.playerName;
        bigMapNodeNode["sct"] =((int)nodeInfo.shieldCompleteTime).ToString();
        bigMapNodeNode["fct"] = ((int)nodeInfo.fireCompleteTime).ToString();
        bigMapNodeNode["dct"] = ((int)nodeInfo.deadCompleteTime).ToString();
        bigMapNodeNode["ai"] = nodeInfo.area;
        bigMapNodeNode["o"] = ((int)nodeInfo.online).ToString();
        bigMapNodeNode["ua"] =((int)nodeInfo.underAttack).ToString();
        bigMapNodeNode["l"] = nodeInfo.model.Level.ToString();
        // Concatenating with "" gives an empty string instead of null when no capture ID or name
        // is set.
        bigMapNodeNode["c"]["i"] = ""+nodeInfo.capturedId;
        bigMapNodeNode["c"]["n"] = "" + nodeInfo.capturedName;
        bigMapNodeNode["c"]["fct"] = nodeInfo.freeCt.ToString();
        return bigMapNodeNode;
    }

    /// <summary>
    /// Writes the common movement fields i, t, n, pid, oid, did, ox, oy, dx, dy and ct. Scout and
    /// army moves add u, their units with ID, type and level. Resource moves add r (gold, food,
    /// gems) and ch (chest types and levels), with an empty ch when there are no chests. Other move
    /// types get only the common fields. The result is returned as a JSON string.
    /// </summary>
    public static string getBigMapMoveInfoAsJSON(BigMapMoveInfo moveInfo) {

        JSONNode moveN=JSONNode.Parse("{}").AsObject;
        moveN["i"] = moveInfo.moveID.ToString();
        moveN["t"] = moveInfo.moveTID.ToStringAsInt() ;
        moveN["n"] = "" + moveInfo.name;
        moveN["pid"] = "" + moveInfo.playerID;
        moveN["oid"] = moveInfo.nodeOriginID ;
        moveN["did"] = moveInfo.nodeDestinationID;
        moveN["ox"] = moveInfo.origin.x.ToString();
        moveN["oy"] = moveInfo.origin.y.ToString();
        moveN["dx"] = moveInfo.dest.x.ToString();
        moveN["dy"] = moveInfo.dest.y.ToString();
        moveN["ct"] = moveInfo.completeTime.ToString();
        switch (moveInfo.moveTID) {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                BigMapUnitMoveInfo bigMapUMoveI = (BigMapUnitMoveInfo)moveInfo;
                UnitInfoController unitIC = bigMapUMoveI.unitInfoController;
                IIterator it = unitIC.getUnitInfoIterator();
                JSONArray uarray = new JSONArray();
                while (it.hasNext()) {
                    UnitInfoController.UnitInfo uI = (UnitInfoController.UnitInfo)it.next();
                    JSONNode uiNode = JSONNode.Parse("{}").AsObject;
                    uiNode["i"] = uI.ID.ToString();
                    uiNode["t"] = uI.unitTID.ToStringAsInt();
                    uiNode["l"] = uI.level.ToString();
                    uarray.Add(uiNode);
                }
                moveN["u"] = uarray;
                break;
                case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                BigMapResourceMoveInfo bigMapRMoveI=(BigMapResourceMoveInfo)moveInfo;
                JSONNode resourcesN=new JSONClass();
                resourcesN["g"]=bigMapRMoveI.goldReward.ToString();
                resourcesN["f"]=bigMapRMoveI.foodReward.ToString();
                resourcesN["ge"]=bigMapRMoveI.gemsReward.ToString();
                JSONArray treasuresA=new JSONArray();
                IList<ChestModel> chests=bigMapRMoveI.chestsModels;
                if(chests!=null){
                    for (int k = 0; k < chests.Count; k++) {
                        JSONNode nTreasure=JSONNode.Parse("{}").AsObject;
                        nTreasure["t"]=chests[k].TID.ToStringAsInt();
                        nTreasure["l"]=chests[k].Level.ToString();
                        treasuresA.Add(nTreasure);
                    }
                }
                moveN["ch"]=treasuresA;
                moveN["r"]=resourcesN;

                break;
        }
        return moveN.ToString();
    }

    /// <summary>
    /// Mirror of getBigMapMoveInfoAsJSON. Units get fresh IDs from AdminID instead of their stored
    /// ones. A unit move whose player ID equals its destination ID is already heading home, so it
    /// ends with Destroy; otherwise it waits and then returns. Resource moves always end with
    /// Destroy, and an empty ch yields a null chest list. Boost timestamps always start empty.
    /// </summary>
    public static BigMapMoveInfo getBigMapMoveInfoFromJSON(JSONNode moveN, MoveController moveController) {
        int id = moveN["i"].AsInt;
        TID tid= (TID)moveN["t"].AsInt;
        string name=moveN["n"].Value;
        string playerID= moveN["pid"].Value;
        string oID= moveN["oid"].Value;
        string dID= moveN["did"].Value;
        Point origin = new Point(moveN["ox"].AsInt, moveN["oy"].AsInt);
        Point dest = new Point(moveN["dx"].AsInt, moveN["dy"].AsInt);
        double time=moveN["ct"].AsDouble;
        BigMapMoveInfo moveInfo=null;
        switch (tid) {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                UnitInfoController unitInfoController = new UnitInfoController();
                JSONArray unitArray=moveN["u"].AsArray;
                for (int k = 0; k < unitArray.Count; k++) {
                    JSONNode unitN=unitArray[k].AsObject;
                    int unitID= AdminID.getNextValidID();
                    TID unitTID=(TID) unitN["t"].AsInt;
                    int lvl=unitN["l"].AsInt;
                    unitInfoController.addUnitInfo(unitID,unitTID,lvl);
                }
                bool isReturning= ( (playerID==dID) && (tid==TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY || tid==TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT) );
                moveInfo= moveController.getBigMapMovesFactory().createBigMapUnitMoveInfo(id, name, 
                    playerID, oID, dID, origin, dest, BigMapMoveInfo.Action.ReadyToSend, 
                    (isReturning)? BigMapMoveInfo.Action.Destroy:BigMapMoveInfo.Action.WaitThenReturn, 
                    time, unitInfoController, tid,null);
                break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                int gold=moveN["r"]["g"].AsInt;
                int food=moveN["r"]["f"].AsInt;
                int gem=moveN["r"]["ge"].AsInt;
                JSONArray chestA=moveN["ch"].AsArray;
                IList<ChestModel> chestModelList=null;
                if(chestA.Count>0){
                    chestModelList=new List<ChestModel>();
                    for (int k = 0; k < chestA.Count; k++) {
                        JSONNode chestN=chestA[k];
                        chestModelList.Add( BaseModel<ChestModel>.getByTID(
                            (TID)chestN["t"].AsInt,chestN["l"].AsInt)
                            );
                    }
                }
                moveInfo= moveController.getBigMapMovesFactory().createBigMapResourceMoveInfo(id, name, playerID, 
                    oID, dID, origin, dest, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.Destroy, 
                    time, gold, food, gem, chestModelList, null);
                break;
            default:
                break;
        }
		moveInfo.boostsTimeStamps=new List<double>();
        return moveInfo;
    }	

    /// <summary>
    /// m.x and m.y are read with int.Parse, which throws on a missing value, while the remaining
    /// fields use As* conversions that fall back to default values. The model is looked up by type
    /// and level, and capture fields come from c.
    /// </summary>
    public static void setBigMapNodeInfoFromJSON(BigMapNodeInfo nodeInfo, JSONNode bigMapNode) {
        JSONClass nameN = bigMapNode["m"].AsObject;
        Point mapPosition = new Point(int.Parse(nameN["x"]), int.Parse(nameN["y"]));
        TID tid =(TID) bigMapNode["t"].AsInt;
        int lvl=bigMapNode["l"].AsInt;
        nodeInfo.model=BaseModel<BigMapNodeModel>.getByTID(tid,lvl);
        nodeInfo.ID=bigMapNode["_id"].Value;
        nodeInfo.cell = mapPosition; 
        nodeInfo.playerName = bigMapNode["n"].Value;
        nodeInfo.shieldCompleteTime = bigMapNode["sct"].AsInt;
        nodeInfo.fireCompleteTime = bigMapNode["fct"].AsInt;
        nodeInfo.deadCompleteTime = bigMapNode["dct"].AsInt;
        nodeInfo.online =bigMapNode["o"].AsDouble;
        nodeInfo.underAttack = bigMapNode["ua"].AsDouble;
        nodeInfo.capturedId = ""+bigMapNode["c"]["i"].Value;
        nodeInfo.capturedName = "" + bigMapNode["c"]["n"].Value;
        nodeInfo.freeCt = bigMapNode["c"]["fct"].AsDouble;
    }

    /// <summary>
    /// Pairs a building with the JSON node it was loaded from, so the node can be used once the
    /// building is ready.
    /// </summary>
    protected class DelayedBuildingProduction {
        public Building building;
        public JSONNode mainJsonNode;

        public DelayedBuildingProduction(Building buildi, JSONNode node) {
            building = buildi;
            mainJsonNode = node;
        }
    }

}
