/*
 * Drives an attack on a big-map node. The constructor captures the visited node and the army's
 * move endpoints, then hooks battle, entity and scene events. During the fight, handlers feed
 * quest progress and, outside the tutorial, relay battle start, unit spawns and spell casts to the
 * server. When the battle ends, endBattle sends an analytics event, recalls the army, reports
 * loot, ranks, units, mana and replays, updates the node's shield and fire times, and recalls a
 * scout bound for a node that lost stars. When the big map then starts loading, any loot travels
 * home as a resource move from dest back to origin.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BattleAttackMode : BattleScoutMode
{
	/// <summary>
	/// Mana gained (positive) or lost during the battle, set by updateMana as current battle mana
	/// minus mana before battle.
	/// </summary>
	private int manaBattleDiff;

	private BigMapUnitMoveInfo attackUnitMoveInfo;
	/// <summary>
	/// Keeps win_battle to at most one report per battle; startBattle clears it and the first star
	/// gain sets it.
	/// </summary>
	private bool questNotifyOnce;

	private QuestSys questSys;

	private bool isPve;

	/// <summary>
	/// The node under attack, read once at construction from the last visited node.
	/// </summary>
	protected BigMapNodeInfo nodeInfo;
	/// <summary>
	/// Endpoints copied from the army's move; the loot trip in onBigMapStartLoading runs from dest
	/// back to origin.
	/// </summary>
	protected Point origin;
	protected Point dest;

	public BattleAttackMode (AttackManager attackM)
		: base(attackM)
	{
		nodeInfo = Singleton<BigMap>.Instance.getLastVisitedNodeInfo ();
		
		battleCtrl.OnCurStarsChanged += onCurStarsChanged;
		battleCtrl.OnStartBattle 			+= startBattle;
		
		BattleMapGameEntity.BuildingTakeHitPointsEvent += onBuildingTakeHitPointsHandler;
		BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;
		BattleMapGameEntity.UnitPostSpawnEvent += onUnitSpawnHandler;
		BattleMapGameEntity.UnitDiedEvent += onUnitDiedHandler;
		BattleMapGameEntity.SpellSpawnEvent += onSpellSpawnHandler;
		
		Singleton<JSONManager>.Instance.OnBuildingsWereLoaded += prepareForBattle;
		
		isPve = nodeInfo.model.isPVE();

		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onBigMapStartLoading;
		
		questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();


		string playerID = Singleton<SceneManager>.Instance.getCurScenePlayerID();
		string playerMainID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

		// The cast expects the army move registered between the main player and the current
		// scene's player to be a BigMapUnitMoveInfo; origin, dest and nodeDestinationID are read
		// from it later.
		attackUnitMoveInfo = (BigMapUnitMoveInfo)Singleton<BigMap>.Instance.getMoveController().getMoveInfo(playerMainID, playerID, TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY);

		this.origin = attackUnitMoveInfo.origin;
		this.dest = attackUnitMoveInfo.dest;

		// Quest trigger actions stay active only if this node is a quest target; endBattle turns
		// them back on in every case.
		questSys.setTriggerActionsActive(questSys.isNodeATargetOfQuestSys(nodeInfo));
	}

	private void onBattleMapSceneWasLoaded()
	{
		// Outside the tutorial, sends a NodeUpdate for the defender's node with its player ID
		// under "i", its map cell under "m" and "ua" set to now plus 240 seconds, e.g. now 1000
		// gives "1240".
		if(!Singleton<GameInfo>.Instance.playingTutorial) {
			Point cell = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getMapCell();
			SimpleJSON.JSONNode data = SimpleJSON.JSONNode.Parse("{}").AsObject;
			data["i"] = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID();
			data["m"]["x"] = cell.x.ToString();
			data["m"]["y"] = cell.y.ToString();
			data["n"]["ua"] = ((int)(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + 240d)).ToString();
			GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.NodeUpdate, data.ToString());
		}
		// Runs in the tutorial too, unlike the server update above.
		loadUnitInBattleCount();
	}

	private void onCurStarsChanged(int curStars, int incremented){
		// Only star gains in a started battle count; incremented is the number of stars just
		// added, so two stars at once report win_stars with 2.
		if(battleCtrl.isBattleStarted() && incremented >= 1){
			bool questFound = true;
			questFound = this.questSys.isNodeATargetOfQuestSys(nodeInfo);
			if(questFound && !this.questNotifyOnce){
				this.questNotifyOnce = true;
				this.questSys.doAction(QuestContidion.ActionsE.win_battle, nodeInfo.model.Name, 1);
			}

			// win_stars is reported on each gain, whether or not the node is a quest target.
			this.questSys.doAction(QuestContidion.ActionsE.win_stars, nodeInfo.model.Name, incremented);
		}
	}

	private void onBuildingTakeHitPointsHandler(Building building)
	{
		// Only resource buildings count; the amount taken by the latest hit goes to steal_gold or
		// steal_food, and other resource types map to none and are dropped.
		if(building is BuildingResource){
			BuildingResource bResource = (BuildingResource)building;
			int stolenLooty = bResource.getStolenLastHit();

			QuestContidion.ActionsE action = QuestContidion.ActionsE.none;

			switch(ResourceManager.EResourceToTID(bResource.getResource()))
			{
				case TID.TID_GOLD:
				action = QuestContidion.ActionsE.steal_gold;
				break;
				case TID.TID_FOOD:
				action = QuestContidion.ActionsE.steal_food;
				break;
			}

			if(action != QuestContidion.ActionsE.none)
			{
				this.questSys.doAction(action, nodeInfo.model.Name, stolenLooty);
			}
		}
	}

	private void onBuildingDestroyed(Building building)
	{
		// Walls give no destroy_building progress.
		if(building.buildingModel.TID != TID.TID_BUILDING_WALL) {
			this.questSys.doAction(QuestContidion.ActionsE.destroy_building, building.buildingModel.Name, 1);
		}
	}

	private void onUnitDiedHandler(Unit unit)
	{
		this.questSys.doAction(QuestContidion.ActionsE.kill_troop, unit.unitModel.Name, 1);
	}

	private void onUnitSpawnHandler(Unit unit)
	{
		this.questSys.doAction(QuestContidion.ActionsE.deploy_troop, unit.unitModel.Name, 1);
		// Adds the unit's housing space rather than 1, e.g. a unit of space 5 adds 5.
		this.questSys.doAction(QuestContidion.ActionsE.reach_housing_deployed, string.Empty, unit.unitModel.HousingSpace);

		// Units created by spells are not sent to the server, and nothing is sent during the
		// tutorial.
		if(!Singleton<GameInfo>.Instance.playingTutorial && !unit.unitModel.isUnitFromSpell()) {
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.SpawnUnit, new string[] { unit.unitModel.TID.ToStringAsInt(), unit.unitModel.Level.ToString(), unit.cell.x.ToString(), unit.cell.y.ToString() });
		}
	}

	private void onSpellSpawnHandler(Spell spell)
	{
		this.questSys.doAction(QuestContidion.ActionsE.deploy_spell, spell.spellModel.Name, 1);
		// Adds the spell's mana cost, the spell counterpart of the housing total above.
		this.questSys.doAction(QuestContidion.ActionsE.reach_mana_deployed, string.Empty, spell.spellModel.ManaCost);

		if(!Singleton<GameInfo>.Instance.playingTutorial) {
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.CastSpell, new string[] { spell.spellModel.TID.ToStringAsInt(), spell.spellModel.Level.ToString(), spell.cell.x.ToString(), spell.cell.y.ToString() });
		}
	}

	private void startBattle ()
	{
		// Clears the once-per-battle flag so win_battle can be reported for this battle.
		questNotifyOnce = false;

		if(!Singleton<GameInfo>.Instance.playingTutorial) {
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.StartBattle, new string[] { "" + nodeInfo.ID });
		}
	}

	protected override void endBattle ()
	{
		// Base handling runs first; everything below reads the finished battle's info.
		base.endBattle();

		// CustomEventsSystem
		int percentDes = Mathf.RoundToInt(battleCtrl.getBattleInfo().getCurPercentageDestroyed() * 100);
		// node_type stays empty for any node TID not listed.
		string node_type = "";
		switch (nodeInfo.model.TID) 
		{
		case TID.TID_BIG_MAP_NODE_PVP:
			node_type = "pvp";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_GOLD_A:
			node_type = "pve_gold";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_FOOD_A:
			node_type = "pve_food";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A:
			node_type= "pve_goldfood";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_CHEST_A:
			node_type = "pve_chest";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_BOSS_A:
			node_type = "pve_boss";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_FOOD_MINE_A:
			node_type = "pve_food_mine";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_GOLD_MINE_A:
			node_type = "pve_gold_mine";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_MINE_A:
			node_type = "pve_goldfood_mine";
			break;
		}
		int node_lvl = battleCtrl.getBattleInfo().getLevel();

		// unitsAttackerSpawn maps unit TID to level to count; every count is summed, e.g. TID A
		// with {1:3, 2:2} gives 5.
		int unit_count = 0;
		foreach(var unit in battleCtrl.getBattleStadistics().unitsAttackerSpawn){
			foreach(var spawn in unit.Value){
				unit_count += spawn.Value;
			}
		}

		// Battle mana is capped at the player's mana capacity.
		int my_mana = Mathf.Min(battleCtrl.getAttackItems().getCurrentMana(), Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA));
		int mana_before_battle = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys().getManaBeforeBattle();
		// Spent is mana before battle minus what is left after taking out stolen mana, e.g. 100 -
		// (40 - 10) = 70.
		int mana_spent = mana_before_battle - (my_mana - battleCtrl.getManaStolenOnBattle());
		int gold_reward = battleCtrl.getBattleInfo().getCurResourceReward(EResource.GOLD);
		int food_reward = battleCtrl.getBattleInfo().getCurResourceReward(EResource.FOOD);
		
		CustomEventsSystem.sendEvent_end_battle(percentDes, node_type, node_lvl, unit_count, mana_spent, gold_reward, food_reward);

		// The report and node update go out before the scout check below.
		generateBigMapBattleInfo();

		if(!Singleton<GameInfo>.Instance.playingTutorial) {
			checkDestroyedNode();
		}

		// Re-enables trigger actions even when the constructor turned them off for a non-quest
		// node.
		questSys.setTriggerActionsActive(true);
	}

	/// <summary>
	/// Recalls the attacking army, then outside the tutorial sends the EndBattle report followed by
	/// a NodeUpdate for the defender's node.
	/// </summary>
	private void generateBigMapBattleInfo()
	{
		BattleInfo battleInfo = battleCtrl.getBattleInfo();
		int gold = battleInfo.getCurResourceReward(EResource.GOLD);
		int food = battleInfo.getCurResourceReward(EResource.FOOD);
		gold += battleInfo.getCurExtraLootPerStarReward(EResource.GOLD);
		food += battleInfo.getCurExtraLootPerStarReward(EResource.FOOD);
		// Any star counts as done, which sets the direction of the rank change below.
		bool isNodeDone = battleInfo.getCurStars() > 0;
		IDictionary<ChestModel, int> chests = battleInfo.getCurTreasures();
		AvaliableUnitsForAttackSys unitsAtt = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();

		// Sends the army home at once and runs update(0) on its movable item; this happens before
		// the tutorial return, so the tutorial recalls the army too.
		unitsAtt.sendUnitMoveToMyBase (null, BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.MoveRecall);
		MovableItem movableItem = Singleton<BigMap>.Instance.getMoveController().getMovableItemOfMoveInfo(unitsAtt.getMoveInfo());
		movableItem.update(0);

		// The tutorial stops here: no rank change, report or node update.
		if(Singleton<GameInfo>.Instance.playingTutorial) {
			return;
		}
		
		bool applyRankToPve = BaseModel<GlobalsModel>.FindByName("APPLY_RANK_TO_PVE").BoolValue;
		int winnerRank = battleInfo.getWinRank ();
		int loserRank = battleInfo.getLoseRank ();
		int attackerRank = battleInfo.getAtkerRank ();
		int defenderRank = battleInfo.getDefRank ();
		int newAttRank = attackerRank;
		int newDefRank = defenderRank;

		// win_rank is reported with winnerRank whether or not the attack won.
		questSys.doAction (QuestContidion.ActionsE.win_rank, string.Empty, winnerRank);
		
		// With APPLY_RANK_TO_PVE off, both ranks go out unchanged. On a win the attacker adds
		// winnerRank and the defender loserRank; on a loss they swap. Results floor at 0, e.g.
		// defender 3 with loserRank -8 becomes 0.
		if(applyRankToPve) {
			if(isNodeDone) {
				newAttRank = Mathf.Max(0, attackerRank + winnerRank);
				newDefRank = Mathf.Max(0, defenderRank + loserRank);
				
			} else {
				newAttRank = Mathf.Max(0, attackerRank + loserRank);
				newDefRank = Mathf.Max(0, defenderRank + winnerRank);
			}
			
			Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setRank(newAttRank);
			Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().setRank(newDefRank);
		}

		SimpleJSON.JSONNode data = SimpleJSON.JSONNode.Parse("{}").AsObject;
		SimpleJSON.JSONArray chBuildings = new SimpleJSON.JSONArray();
		data ["r"]["b"] = chBuildings;

		// Each food collector and gold mine adds an entry of building ID and loot taken; the
		// totals come off the reward, e.g. 500 gold reward with 200 from mines sends "g" as 300.
		IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidings ();
		int stolenGold = 0;
		int stolenFood = 0;
		for(int i = 0; i<buildings.Count; i++) {
			if( buildings[i].buildingModel.TID == TID.TID_BUILDING_FOOD_COLLECTOR) {
				// The cast relies on these TIDs being BuildingResource.
				BuildingResource food_r = (BuildingResource) buildings[i];
				stolenFood += food_r.getLootyStolen();
				
				SimpleJSON.JSONNode foodBuild = SimpleJSON.JSONNode.Parse("{}").AsObject;
				foodBuild["i"] = food_r.getID().ToString();
				foodBuild["v"] = food_r.getLootyStolen().ToString();
				
				chBuildings.Add(foodBuild);
				
			} else if(buildings[i].buildingModel.TID == TID.TID_BUILDING_GOLD_MINE) {
				BuildingResource gold_r = (BuildingResource) buildings[i];
				stolenGold += gold_r.getLootyStolen();
				
				SimpleJSON.JSONNode goldBuild = SimpleJSON.JSONNode.Parse("{}").AsObject;
				goldBuild["i"] = gold_r.getID().ToString();
				goldBuild["v"] = gold_r.getLootyStolen().ToString();
				
				chBuildings.Add(goldBuild);
			}
		}
		
		data["ai"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		data["di"] = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID();
		data ["r"]["g"] = (battleInfo.getCurResourceReward(EResource.GOLD) - stolenGold).ToString();
		data ["r"]["f"] = (battleInfo.getCurResourceReward(EResource.FOOD) - stolenFood).ToString();
		// Only the first chest type in the dictionary's order is written, without its count.
		if(chests.Count > 0)
		{
			foreach(ChestModel chestModel in chests.Keys)
			{
				data["r"]["ch"]["t"] = chestModel.TID.ToStringAsInt();
				data["r"]["ch"]["l"] = chestModel.Level.ToString();
				break;
			}	
		}
		data ["s"] = battleInfo.getCurStars().ToString();
		// The same capped mana and spent formula as the analytics event in endBattle.
		data ["ma"].AsInt = Mathf.Min(battleCtrl.getAttackItems().getCurrentMana(), Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA));
		int manaBeforeBtl = Singleton<DataPersistent>.Instance.getMainPlayer ().getAvaliableManaSys ().getManaBeforeBattle ();
		int mana_spent = manaBeforeBtl - (data ["ma"].AsInt - battleCtrl.getManaStolenOnBattle ());
		data["mau"].AsInt = mana_spent;

		// Units spawn
		SimpleJSON.JSONArray chArray = new SimpleJSON.JSONArray();
		data ["u"] = chArray;
		IDictionary<TID, Dictionary<int, int>> dict = getBattleCntrl().getBattleStadistics().unitsAttackerSpawn;
		foreach(KeyValuePair<TID, Dictionary<int, int>> kv in dict)
		{
			TID tid = kv.Key;
			// TID_DOG spawns are left out; each other TID and level pair adds one entry with its
			// count.
			if (tid == TID.TID_DOG) {
                continue;
			} else {
                foreach (KeyValuePair<int, int> kvLvl in kv.Value)
                {
                    SimpleJSON.JSONNode curNodeArray = SimpleJSON.JSONNode.Parse("{}").AsObject;
                    chArray.Add(curNodeArray);
                    curNodeArray["t"] = tid.ToStringAsInt();
                    curNodeArray["l"] = kvLvl.Key.ToString();
                    curNodeArray["s"] = kvLvl.Value.ToString();
                }
			}
		}
		data ["ar"] = newAttRank.ToString(); // new att rank
		data ["dr"] = newDefRank.ToString(); // new def rank

	    GarnoVik.Replay.MediaRecorder mediaRec = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder();
	    SimpleJSON.JSONNode ry = SimpleJSON.JSONNode.Parse("{}").AsObject;
		// Both short and long replays from the recorder travel with the report.
		ry["sry"] = mediaRec.getShortReplay();
		ry["lry"] = mediaRec.getLongReplay();
		data ["ry"] = ry;
		
		GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.EndBattle, new string[] { data.ToString() });
		Point playerCell = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getMapCell();
		SimpleJSON.JSONNode nodeData = SimpleJSON.JSON.Parse("{}").AsObject;
		// Shield and fire times are set only when stars were won. PVP: shield until now plus the
		// battle shield hours, e.g. 2 h adds 7200, and fire for BIG_MAP_NODE_FIRE_SEC. Capturable
		// PVE: no shield, the same fire time. Other PVE: two minutes each.
		if(battleCtrl.getBattleInfo().getCurStars() > 0) {
			int shieldSec = (int) SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
			int initFireSec = (int) SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
			if(nodeInfo.model.isPVP()) {
				shieldSec += BaseModel<ShieldModel>.getByTID(TID.TID_BATTLE_SHIELD).TimeH * TimeUtils.HOUR_SEC;
				initFireSec += BaseModel<GlobalsModel>.FindByName("BIG_MAP_NODE_FIRE_SEC").NumberValue;
			} else if(nodeInfo.model.isPVE()) {
				if(nodeInfo.model.CanCapture) {
					shieldSec = 0;
					initFireSec += BaseModel<GlobalsModel>.FindByName("BIG_MAP_NODE_FIRE_SEC").NumberValue;
				} else {
					shieldSec += 120; // 120 seconds of PVE shield (2 min)
					initFireSec += 2 * TimeUtils.MIN_SEC; // 120 seconds of PVE fire (2 min)
				}
			}
			// Capturable PVE nodes send no "sct", so the zero set above is never written.
			if(nodeInfo.model.isPVP() || !nodeInfo.model.CanCapture) {
				nodeData["n"]["sct"] = shieldSec.ToString();
			}
			nodeData["n"]["fct"]  = initFireSec.ToString();

			// A capturable node records the attacker as captor, with its "fct" 86400 seconds (24
			// h) ahead.
			if(nodeInfo.model.CanCapture) {
				nodeData["n"]["c"]["i"]   = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
				nodeData["n"]["c"]["n"]   = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
				nodeData["n"]["c"]["fct"] = ((int)(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + 3600d*24d)).ToString();
			}
		}
		// Replaces the now-plus-240 "ua" sent when the battle map loaded.
		nodeData["n"]["ua"] = "0";
		nodeData["i"] = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID();
		nodeData["m"]["x"] = playerCell.x.ToString();
		nodeData["m"]["y"] = playerCell.y.ToString();
		GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.NodeUpdate, nodeData.ToString());
	}

	private void testingSpeed(SimpleJSON.JSONNode attackInfoN)
	{
	}

	/// <summary>
	/// Runs on each map load start but acts only once the battle has ended, then unhooks itself so
	/// the loot move is made once.
	/// </summary>
	private void onBigMapStartLoading (IScene oldScene, IScene newScene)
	{
		if(!battleCtrl.isBattleEnded())
			return;
		
		Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onBigMapStartLoading;
		
		string playerID = Singleton<SceneManager>.Instance.getCurScenePlayerID();
		string playerMainID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

		BattleInfo info = battleCtrl.getBattleInfo();
		int gold = info.getCurResourceReward(EResource.GOLD);
		int food = info.getCurResourceReward(EResource.FOOD);
		gold += info.getCurExtraLootPerStarReward(EResource.GOLD);
		food += info.getCurExtraLootPerStarReward(EResource.FOOD);
		IDictionary<ChestModel, int> chests = info.getCurTreasures();
			
		// Always go home if you won (tutorial node does not store a fight, we need to go home)
		BigMapPositionGroup group = BigMapPositionGroup.create(null);
		// No move is created when there is no gold, food or chest.
		if(gold > 0 || food > 0 || chests.Count > 0) {
			IList<ChestModel> treasures = new List<ChestModel>();
			// Expands counts into one entry per chest, e.g. {A:2, B:1} gives [A, A, B].
			foreach(ChestModel chestM in chests.Keys) {
				int nChests = chests[chestM];
				while(nChests-- > 0)
					treasures.Add(chestM);
			}
			
			// The move goes from dest back to origin and arrives after BIG_MAP_MOVE_WAIT_SEC plus
			// the travel time between the attack endpoints.
			BigMapResourceMoveInfo moveInfo = Singleton<BigMap>.Instance.getMoveController().createAndRegisterResourceMove(
				AdminID.getNextValidID(),
				Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(),
				playerMainID, playerID, playerMainID, dest, origin,
				BigMapMoveInfo.Action.ReadyToSend,
				BigMapMoveInfo.Action.Destroy,
				SingletonEntity<GlobalTimePlanner>.Instance.nowSec()
				+ BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC").FloatValue
				+ BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_RESOURCE, attackUnitMoveInfo.dest, attackUnitMoveInfo.origin),
				gold, food, 0, treasures, Singleton<GameInfo>.Instance.playingTutorial, group
			);

			// Outside the tutorial the new move is also sent to the server as JSON.
			if(!Singleton<GameInfo>.Instance.playingTutorial) {
				string jsonData = GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo);
				GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.DebugCreateMove, jsonData);
			}
		}
	}

	/// <summary>
	/// After a battle with stars, a scout still heading to or waiting at the same node is sent home
	/// with MoveOnNodeDestroyed.
	/// </summary>
	private void checkDestroyedNode()
	{
		int stars = battleCtrl.getBattleInfo().getCurStars();
		if(stars > 0) {
			AvaliableUnitsForScoutSys scout = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys();
			if(scout.getMoveInfo() != null) {
				if(scout.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest
				   || scout.getMoveInfo().moveState == BigMapMoveInfo.MoveState.GoToDest) {
					bool sameDes = scout.getMoveInfo().nodeDestinationID == attackUnitMoveInfo.nodeDestinationID;
					if(sameDes) {
						scout.sendUnitMoveToMyBase(null, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.MoveOnNodeDestroyed);
					}
				}
			}
		}
	}
	/// <summary>
	/// Applies the battle's mana change to the resource manager, only when the player has a spell
	/// house.
	/// </summary>
	private void updateMana() {
		AvaliableManaForAttackSys _avManaBattle = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
		if(!_avManaBattle.hasSpellHouse())
			return;
		
		int manaBeforeBattle = _avManaBattle.getManaBeforeBattle();
		int curManaBattle = battleCtrl.getAttackItems().getCurrentMana();
		// E.g. 100 before and 130 now gives a diff of 30, added to the manager below.
		manaBattleDiff = curManaBattle - manaBeforeBattle;
		bool wasGettingMana = manaBattleDiff > 0;//if the player produce mana
		
		int unitsInQueue = _avManaBattle.getManaUnitsInQueueBeforeBattle();
		
		// Read before the change at modifyCurrentValue, so manaUncounted uses the pre-battle
		// manager value.
		int manaFromManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
		int maxManaFromManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);
		
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.MANA, manaBattleDiff, null);

		bool hadManaQueue = unitsInQueue > 0;
		int unitsProduced = 0;
		int manaUncoutedInProduction = 0;
		if(hadManaQueue) {
			if(wasGettingMana) {
				int manaUncounted = manaFromManager - manaBeforeBattle;//mana produce but not count for the mana
				
				manaUncoutedInProduction = manaUncounted;
				
				int manaNotProducedYet = manaBeforeBattle + manaBattleDiff;
				manaNotProducedYet = manaNotProducedYet > maxManaFromManager ? maxManaFromManager : manaNotProducedYet;
				// The manaUncounted terms cancel, leaving queue plus capped mana minus capacity,
				// e.g. 5 + 120 - 120 = 5.
				unitsProduced = unitsInQueue - manaUncounted + manaNotProducedYet + manaUncounted - maxManaFromManager;
			}
		}
		
		
		int manaF2 = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
		int maxM2 = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);
		
		StringBuilder builder = new StringBuilder();
		builder.Append("MANA AFTER BATTLE").AppendLine()
			.Append("RESOURCE MANAGER MANA: ").Append(manaF2).Append("/").Append(maxM2).AppendLine()
			.Append("MANA BEFORE BATTLE: ").Append(manaBeforeBattle).AppendLine()
			.Append("MANA AFTER BATTLE: ").Append(curManaBattle).AppendLine()
			.Append("MANA BATTLE DIFF: ").Append(manaBattleDiff).AppendLine()
			.Append("MANA PROD WHILE COMBAT: ").Append(manaUncoutedInProduction).AppendLine()
			.Append("WasProducing: ").Append(hadManaQueue).AppendLine()
			.Append("MANA PROD QUEUE: ").Append(unitsProduced);
	}

	/// <summary>
	/// Detaches the start-battle, entity, building-load and battle-scene handlers; the battle and
	/// entity ones only when battleCtrl exists.
	/// </summary>
	public override void onGameClose ()
	{
		base.onGameClose();
		
		if(battleCtrl != null) {
			battleCtrl.OnStartBattle 			-= startBattle;
			
			BattleMapGameEntity.BuildingTakeHitPointsEvent -= onBuildingTakeHitPointsHandler;
			BattleMapGameEntity.BuildingDestroyedEvent -= onBuildingDestroyed;
			BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawnHandler;
			BattleMapGameEntity.UnitDiedEvent -= onUnitDiedHandler;
			BattleMapGameEntity.SpellSpawnEvent -= onSpellSpawnHandler;
		}

		Singleton<JSONManager>.Instance.OnBuildingsWereLoaded -= prepareForBattle;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}
}
