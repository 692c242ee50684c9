/*
 * Builds everything a battle needs before it starts, for attack and replay scenes. The constructor
 * runs the steps in a fixed order: it resolves the attacking army's unit list, collects the
 * distinct unit and building models (from attackers, traps, defender buildings and spells) to
 * generate tactical points, pre-spawns every attacking unit off-map, fills the attack-range
 * helper, paints the spawn area and sets mana. Spell items, unit items and mana values all end up
 * in one AttackItems instance, which callers read through getAttackItems. The pre-spawn step
 * depends on the attacking-unit controller that the tactical-point step resolves, so the two calls
 * cannot be swapped.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrepareForBattle
{
    /// <summary>
    /// Attacking army's unit list; set by initAtkUnitsController and read by both the model
    /// collection and the pre-spawn step.
    /// </summary>
    private UnitInfoController atkUnitsController;
    /// <summary>
    /// Receives one entry per unit a spell can summon, each with a freshly allocated ID and a count
    /// of 1.
    /// </summary>
    private UnitInfoController atkUnitsControllerFromSpell;
    private IList<UnitModel> unitModels = new List<UnitModel>();
    private IList<BuildingModel> buildingModels = new List<BuildingModel>();
    private AttackItems attackItems;

    /// <summary>
    /// Throws, through initAtkUnitsController, when the scene is neither an attack nor a replay.
    /// </summary>
    public PrepareForBattle(BattleMap battleMap)
    {
        unitModels = new List<UnitModel>();
        buildingModels = new List<BuildingModel>();
        atkUnitsControllerFromSpell = new UnitInfoController();

        attackItems = new AttackItems();

        // The TPS query library is initialised before the tactical points are generated from it.
        battleMap.getTPS().initQueryLibrary();
        generateTPSPoints(battleMap);
        preInstantiateUnitsOutSide(battleMap);
        initHrchAttackRangePoints(battleMap);
        paintSpProcAreaRed(battleMap);

        prepareMana();
    }

    #region prepare for battle steps

    /// <summary>
    /// The model lists must be complete before generateTacPoints runs, because it receives them as
    /// a whole.
    /// </summary>
    private void generateTPSPoints(BattleMap battleMap)
    {
        initAtkUnitsController(battleMap);

        fillUnitModelsFromAtkUnitsAndTraps(battleMap);
        fillBothModelsFromBuildings(battleMap);
        fillUnitModelsFromSpells(battleMap);

        battleMap.getTPS().generateTacPoints(unitModels, buildingModels);
    }


    /// <summary>
    /// In an attack the army comes from the big-map move between the main player and the player of
    /// the current scene; in a replay it comes from the replay log.
    /// </summary>
    private void initAtkUnitsController(BattleMap battleMap)
    {
        if (Singleton<SceneManager>.Instance.isAttack())
        {
            string attackPlayerID = Singleton<SceneManager>.Instance.getCurScenePlayerID();
            string mainPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
            // is risky to depend on attackPlayerID because SceneManager sets it, but still i need that information
            // alterrnatively, i could search for the correct path between my probably tile and the attcked player
            BigMapUnitMoveInfo moveInfo = (BigMapUnitMoveInfo)Singleton<BigMap>.Instance.getMoveController().getMoveInfo(mainPlayerID, attackPlayerID, TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY);
            atkUnitsController = moveInfo.unitInfoController;
        }
        else if (Singleton<SceneManager>.Instance.isReplay())
        {
            GarnoVik.Replay.ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
            atkUnitsController = replaySys.getMediaReplay().getReplayLog().getUnitInfoController();
        }
        else
        {
            throw new UnityException("atkUnitsController should be null. Set the reference before calling this method");
        }
    }

    /// <summary>
    /// Each unit model is added once, even when several attacking units share a TID and level.
    /// </summary>
    private void fillUnitModelsFromAtkUnitsAndTraps(BattleMap battleMap)
    {
        //Unidades atacantes
        IIterator it = atkUnitsController.getUnitInfoIterator();
        while (it.hasNext())
        {
            UnitInfoController.UnitInfo unitInfo = (UnitInfoController.UnitInfo)it.next();
            TID unitTID = unitInfo.unitTID;
            int level = unitInfo.level;
            UnitModel um = BaseModel<UnitModel>.getByTID(unitTID, level);
            if (!unitModels.Contains(um))
            {
                unitModels.Add(um);
            }
        }

        //Trampas
        IList<Trap> trapsInBattle = battleMap.getAllTraps();
        for (int i = 0; i < trapsInBattle.Count; i++)
        {
            // Traps whose unit name finds no model give null and are left out.
            UnitModel um = BaseModel<UnitModel>.FindByName(trapsInBattle[i].trapModel.Unit);
            if (um != null && !unitModels.Contains(um))
            {
                unitModels.Add(um);
            }
        }
    }

    /// <summary>
    /// Clears the building class counter first, then counts every defender building, so repeated
    /// preparation does not pile up counts.
    /// </summary>
    private void fillBothModelsFromBuildings(BattleMap battleMap)
    {
        BuildingClassesCounter bcC = battleMap.buildingClassesCounter;
        bcC.clear();
        //Building Modelspells
        IList<Building> buildingsInBattle = battleMap.getDefenderTeam().getBuildings();
        for (int i = 0; i < buildingsInBattle.Count; i++)
        {
            BuildingModel buildingModel = buildingsInBattle[i].buildingModel;
            TID buildingTID = buildingModel.TID;
            battleMap.buildingClassesCounter.checkAndAdd(buildingTID);
            if (!buildingModels.Contains(buildingModel))
            {
                buildingModels.Add(buildingsInBattle[i].buildingModel);
            }

            //Unit Models
            if (buildingTID == TID.TID_BUILDING_DEFENSE_ARMY || buildingTID == TID.TID_BUILDING_PVE_DEFENSE_ARMY)
            {
                DefenseArmy defenseArmy = ((DefenseArmy)buildingsInBattle[i]);
                UnitModel um = defenseArmy.getUnitModel();
                if (!unitModels.Contains(um))
                {
                    unitModels.Add(um);
                }
            }
        }
    }

    /// <summary>
    /// Spell models come from the equipped spells in an attack (only with a spell house) or from
    /// the logged non-unit battle items in a replay; in any other mode the list stays empty.
    /// </summary>
    private void fillUnitModelsFromSpells(BattleMap battleMap)
    {
        IList<SpellModel> spellModels = new List<SpellModel>();
        if (Singleton<SceneManager>.Instance.isAttack())
        {
            AvaliableManaForAttackSys avaliableManaForAttackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();

            if (avaliableManaForAttackSys.hasSpellHouse())
            {
                var spellsEquipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();
                List<TID> spells = spellsEquipped.getSpells();
                for (int i = 0; i < spells.Count; i++)
                {
                    TID spellTID = spells[i];
                    // Empty equipped slots are skipped.
                    if (spellTID == TID.TID_NONE) continue;
                    // The spell level is the player's research level for that spell.
                    int spellLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(spellTID);
                    spellModels.Add(BaseModel<SpellModel>.getByTID(spellTID, spellLevel));
                }
            }
        }
        else if (Singleton<SceneManager>.Instance.isReplay())
        {
            GarnoVik.Replay.ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
            var list = replaySys.getMediaReplay().getReplayLog().getBattleItems();
            for (int i = 0; i < list.Count; i++)
            {
                if (!TIDExtensions.isUnitTid(list[i].model.getTID()))
                {
                    spellModels.Add(BaseModel<SpellModel>.getByTID(list[i].model.getTID(), list[i].model.getLevel()));
                }
            }
        }

        for (int i = 0; i < spellModels.Count; i++)
        {
            SpellModel sm = spellModels[i];
            // Only spells that name a unit summon anything; for them the summoned unit model, at
            // the spell's level, joins the model list.
            if (!string.IsNullOrEmpty(sm.Unit))
            {
                UnitModel um = BaseModel<UnitModel>.FindByName(sm.Unit, sm.Level);
                unitModels.Add(um);

                // For example, a spell with MaxUnits 4 adds four entries, each with its own ID.
                for (int c = 0; c < sm.MaxUnits; c++)
                {
                    atkUnitsControllerFromSpell.addUnitInfo(AdminID.getNextValidID(), um.TID, 1);
                }
            }

            // Every spell becomes an attack item, whether or not it summons units.
            attackItems.addItem(new SpellItem(spellModels[i]));
        }
    }




    private void preInstantiateUnitsOutSide(BattleMap battleMap)
    {
        preSpawnUnitPrototypes(battleMap, atkUnitsController);
    }

    /// <summary>
    /// Does nothing when the controller is null; otherwise spawns one hidden unit per entry and
    /// builds one UnitItem per distinct TID.
    /// </summary>
    private void preSpawnUnitPrototypes(BattleMap battleMap, UnitInfoController uPForAttack)
    {
        if (uPForAttack != null)
        {
            bool isAttack = Singleton<SceneManager>.Instance.isAttack();
            bool isReplay = Singleton<SceneManager>.Instance.isReplay();

            // The TID dictionary only exists in attack or replay scenes, and it is only touched
            // under the same check.
            var addedTids = (isAttack || isReplay) ? new Dictionary<TID, int>() : null;
            IIterator it = uPForAttack.getUnitInfoIterator();

            // The remaining-unit counts and the unit ID sequence are reset so this battle's IDs
            // start fresh.
            UnitItem.resetRemainingUnits();

            //We need to sort the units as we have done for walls, because when not, the unit matching
            //is wrong due to not matching with the same id. Before, we were starting with SP_FIREBALL
            //item as unit 1. However, there is one SP_FIREBALL for each level.
            AdminID.resetNextUnitValidID();
            // Sorting by the numeric TID value makes the battle IDs follow TID order.
            uPForAttack.unitInfos.Sort((x, y) => ((int)x.unitTID).CompareTo((int)y.unitTID));

            while (it.hasNext())
            {
                UnitInfoController.UnitInfo item = (UnitInfoController.UnitInfo)it.next();
                TID tid = item.unitTID;
                int level = item.level;
                int id = item.ID; // this is the 'ID' we use to match the item between different controllers of the same source (atkUnitsController, atkUnitsControllerFromSpell)
                                  // they are not used on the core battle

                UnitModel um = BaseModel<UnitModel>.getByTID(tid, level);

                // The entry's old ID is used to find it, and a new battle ID replaces it; the
                // spawned unit uses the same new ID.
                int cachedID = AdminID.getNextValidUnitBattleID();
                uPForAttack.findUnitInfo(id).ID = cachedID;

                Unit u = battleMap.preSpawnUnitForBattle(um, cachedID);
                u.setCell(new Point(-10000, -10000)); // don't show unit unitil it is selected from ui (unlessthe attack already has started)
                u.getAnimSys().setStateTime(0); // needed because the spawn animation pass a lot of time without updating the sprite (image) of the animation, this cause the unit to look damaged/w.o. animation
                u.getAnimSys().setAllowUpdate(false); // the unit waits for the user to choose it in the init layer.
                u.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE); // because and animation is played at the start, due to SP_SPAWN, and it shows a little star light if the unit is not in the correct position

                if (isAttack || isReplay)
                {
                    // Only the key is checked, so the first entry of a TID decides the UnitItem.
                    // For example, three archers and one giant spawn four units but give two
                    // UnitItems.
                    if (!addedTids.ContainsKey(tid))
                    {
                        addedTids.Add(tid, level);
                        attackItems.addItem(new UnitItem(uPForAttack, um));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Paints the spawn area, passing false.
    /// </summary>
    private void paintSpProcAreaRed(BattleMap battleMap)
    {
        battleMap.getSpawnProcArea().paintRed(false);
    }

    /// <summary>
    /// Fills the tactical system's hierarchical attack-range helper from all defender buildings.
    /// </summary>
    private void initHrchAttackRangePoints(BattleMap battleMap)
    {
        IList<Building> buildings = battleMap.getDefenderTeam().getBuildings();
        HrchyAttackRangeHelper rangeHelper = battleMap.getTPS().getHrchAttackRangeHelper();
        rangeHelper.fillRange(buildings, battleMap.getTPS());
    }


    #endregion


    #region mana

    /// <summary>
    /// Without a spell house, mana is left untouched and the attack items get no mana values.
    /// </summary>
    private void prepareMana()
    {
        AvaliableManaForAttackSys avaliableManaForAttackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();

        bool hasSpellHouse = avaliableManaForAttackSys.hasSpellHouse();

        if (hasSpellHouse)
        {
            int curMana = 0;
            int maxMana = 0;

            // A replay uses the mana logged for the attacker as both current and maximum.
            if (Singleton<SceneManager>.Instance.isReplay())
            {
                GarnoVik.Replay.ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
                int manaReplay = replaySys.getMediaReplay().getReplayLog().getAttackerMana();
                curMana = manaReplay;
                maxMana = manaReplay;
            }
            else
            {
                curMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
                maxMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);

                int spellHouseID = hasSpellHouse ? avaliableManaForAttackSys.getSpellHouseID() : 99999;
                // If the spell house is producing, the mana units still in its queue are recorded
                // before the battle.
                bool isSpellHouseProducing = Singleton<UnitProductionManager>.Instance.isProductionOn(spellHouseID);
                if (isSpellHouseProducing)
                {
                    Productions.ResourceProduction spellHouseProduction = (Productions.ResourceProduction)Singleton<UnitProductionManager>.Instance.getProduction(spellHouseID);
                    avaliableManaForAttackSys.setManaUnitsInQueueBeforeBattle(spellHouseProduction.nResourceUnits);
                }
            }

            // The mana held before the battle is stored on the mana system as well as on the
            // attack items.
            avaliableManaForAttackSys.setManaBeforeBattle(curMana);

            attackItems.setCurrentMana(curMana);
            attackItems.setTotalMana(maxMana);
        }
    }

    #endregion

    public AttackItems getAttackItems()
    {
        return attackItems;
    }
}
