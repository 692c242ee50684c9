/*
 * Tracks the attacker army the player has at base. Each produced unit is recorded in a
 * UnitInfoController. It is also spawned on the BattleMap's attacker team, housed in an army camp
 * and given a start cell, except in scout or attack scenes and in big-map scenes whose main-player
 * battle map is not cached. Production events are handled only after a battle map has loaded,
 * because the constructor subscribes to that event and the production subscription is made there.
 * Sending the army hands unitInfoController.clone() to a big-map move kept in the inherited
 * moveInfo, then clears the local record and the spawned units. From then on, unitsSentToAtk makes
 * the counts and housing space include that move's units. dispose drops both event subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvaliableUnitsForAttackSys : AvaliableUnitsSys {
	/// <summary>
	/// Record of the units at base by ID, type and level. It is the source for counts, housing
	/// space and the clone passed to an outgoing move.
	/// </summary>
	private UnitInfoController unitInfoController;

	/// <summary>
	/// Becomes true once the army has left. It makes getAllUnitsCount and getHousingSpaceAllUnits
	/// add the units carried by moveInfo.
	/// </summary>
	private bool unitsSentToAtk;

	/// <summary>
	/// Set to true only when instantiateUnit actually spawned a Unit, and reset to false when the
	/// record is cleared.
	/// </summary>
	private bool unitsInstantiated;

	public AvaliableUnitsForAttackSys() {
		unitInfoController = new UnitInfoController();
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
	}

	/// <summary>
	/// Unsubscribing before subscribing keeps a single production handler even when battle maps
	/// load several times. Attacker units already on the map get their HP bars hidden.
	/// </summary>
	private void onBattleMapSceneWasLoaded() {
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onUnitCreatedHandler;
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit += onUnitCreatedHandler;
		IList<Unit> units = Singleton<BattleMap>.Instance.getAttackerTeam().getUnits();
		for (int i = 0; i < units.Count; i++) {
			units[i].hideHpBar();
		}
	}

	/// <summary>
	/// Mana production is skipped. Any other unit is recorded and spawned with its barrack's ID, so
	/// in village or cached big-map scenes it starts at that barrack.
	/// </summary>
	private void onUnitCreatedHandler(int buildingID, TID tid, int level, int unitID) {
		if (tid != TID.TID_MANA) {
			instantiateUnit(unitID, tid, level, false, buildingID);
		}
	}

	public UnitInfoController getUnitInfoController() {
		return unitInfoController;
	}

	/// <summary>
	/// Removes a spawned unit from both the attacker team and the record, then writes the new total
	/// housing space into the player's POBLATION resource. If the ID is not a Unit, it throws
	/// before the resource is touched.
	/// </summary>
	public void removeAnyUnitToAttack(int id) {
		Unit unit = Singleton<EntityManager>.Instance.getEntityFromID(id) as Unit;
		if (unit != null) {
			Singleton<BattleMap>.Instance.getAttackerTeam().removeUnitAtGamePlay(unit);
			unitInfoController.removeUnitInfo(id);
		} else {
			throw new UnityException("No Unit to remove of id + id " + id);
		}
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.POBLATION, getHousingSpaceAllUnits());
	}

	/// <summary>
	/// Empties the record and despawns every attacker unit that is tied to a BuildingResource,
	/// giving the housing space back to each camp's collector.
	/// </summary>
	public void clearUnitsForAttack() {
		unitInfoController.clear();
		clearUnitsThatAreInVillage(Singleton<BattleMap>.Instance);
		unitsInstantiated = false;
	}

	public int getUnitsCount() {
		return unitInfoController.getCount();
	}

	/// <summary>
	/// Counts the units at base plus, once the army has been sent, the units travelling in
	/// moveInfo.
	/// </summary>
	public int getAllUnitsCount() {
		int count = getUnitsCount();
		if (unitsSentToAtk) {
			count += moveInfo.unitInfoController.getCount();
		}
		return count;
	}

	/// <summary>
	/// Example: 20 housing space recorded at base plus 30 in a sent move returns 50. Before the
	/// army is sent, only the 20 counts.
	/// </summary>
	public int getHousingSpaceAllUnits() {
		int housingSpace = 0;
		if (unitInfoController != null) {
			housingSpace = unitInfoController.getHousingSpace();
		}
		if (unitsSentToAtk) {
			housingSpace += moveInfo.unitInfoController.getHousingSpace();
		}
		return housingSpace;
	}

	public bool hasUnitsToAttack() {
		return getUnitsCount() > 0;
	}

	public IIterator getCurUnitsIter() {
		return unitInfoController.getUnitInfoIterator();
	}

	/// <summary>
	/// The unit is always recorded first. In scout or attack scenes, or in a big-map scene without
	/// a cached main-player battle map, nothing is spawned and unitsInstantiated becomes false.
	/// Otherwise the unit joins the attacker team, takes its housing space from the camp chosen by
	/// the army-camp selector and gets a start cell.
	/// </summary>
	public void instantiateUnit(int unitID, TID TID, int level, bool insideSquare, int barrackID = -1) {
		BattleMap battleMap = Singleton<BattleMap>.Instance;
		unitInfoController.addUnitInfo(unitID, TID, level);
		// Stays at its default value when neither the village branch nor the cached big-map branch
		// below applies.
		Point unitStartPos = new Point();
		if ((Singleton<SceneManager>.Instance.isScout() || Singleton<SceneManager>.Instance.isAttack()) || (Singleton<SceneManager>.Instance.isBigMapScene() && !Singleton<SceneManager>.Instance.isMainPlayerBattleMapSceneCached())) {
			unitsInstantiated = false;
			return;
		}
		unitsInstantiated = true;
		Unit unit = battleMap.createAndAddUnitToTeam(BaseModel<UnitModel>.getByTID(TID, level), unitStartPos, battleMap.getAttackerTeam(), unitID);
		BuildingResource buildingResource = battleMap.getArmyCampSelector().getArmyCampCanHoldUnit(unit);
		buildingResource.addToCollector(unit.unitModel.HousingSpace);
		unit.setBuildingAssociated(buildingResource);
		if (Singleton<SceneManager>.Instance.isVillage()) {
			// With a barrack ID, the unit starts below that barrack and still has to walk to its
			// camp. While loading, it starts on a random empty cell inside its camp's area,
			// already counted as arrived. Otherwise it starts at EntityLocalArea's outside cell.
			if (barrackID != -1)
            {
                Building building = (Building)Singleton<EntityManager>.Instance.getEntityFromID(barrackID);
                // One row below the middle of the barrack's blocking area. For example, pivot
                // (10,20) with cellsCollW 3 gives (11,19), since 3/2 is 1 in integer division.
                unitStartPos = building.getBlockingPivotCell() + new Point(building.cellsCollW / 2, -1);
				unit.setArrivedAtArmyCamp(false);
			} else if (Singleton<SceneManager>.Instance.isLoadingScene()) {
				EntityLocalArea entityLocalArea = EntityLocalArea.create(buildingResource);
				Point lower = entityLocalArea.lowerLeft;
				Point upper = entityLocalArea.topRight;
				unitStartPos = TileUtils.getRandEmptyCell(battleMap.map.navGrid, lower, upper);
				unit.setArrivedAtArmyCamp(true);
			} else {
				unitStartPos = EntityLocalArea.getOutsideCell();
				unit.setArrivedAtArmyCamp(false);
			}
		}
		// The cached big-map scene uses the same barrack-or-camp placement, but has no
		// outside-cell case.
		if (Singleton<SceneManager>.Instance.isBigMapScene() && Singleton<SceneManager>.Instance.isMainPlayerBattleMapSceneCached()) {
			if (barrackID != -1) {
				Building building2 = (Building)Singleton<EntityManager>.Instance.getEntityFromID(barrackID);
				unitStartPos = building2.getBlockingPivotCell() + new Point(building2.cellsCollW / 2, -1);
				unit.setArrivedAtArmyCamp(false);
			} else {
				EntityLocalArea entityLocalArea2 = EntityLocalArea.create(buildingResource);
				Point lower2 = entityLocalArea2.lowerLeft;
				Point upper2 = entityLocalArea2.topRight;
				unitStartPos = TileUtils.getRandEmptyCell(battleMap.map.navGrid, lower2, upper2);
				unit.setArrivedAtArmyCamp(true);
			}
		}
		// Converts the chosen cell to a world position using the battle-map grid spacing.
		unit.setCell(unitStartPos);
		unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
	}

	/// <summary>
	/// Walks the list backwards so that removing the unit at indx does not shift the units still to
	/// be visited. Only units whose associated building is a BuildingResource are removed, after
	/// their housing space is given back to that building's collector.
	/// </summary>
	public void clearUnitsThatAreInVillage(BattleMap world) {
		Team attackerTeam = world.getAttackerTeam();
		IList<Unit> units = attackerTeam.getUnits();
		int indx = units.Count;
		while (indx-- > 0) {
			Unit unit = units[indx];
			BuildingResource buildingResource = unit.getBuildingAssociated() as BuildingResource;
			if (buildingResource != null) {
				buildingResource.getCollector().take(unit.unitModel.HousingSpace);
				attackerTeam.removeUnitAtGamePlay(unit, true, indx);
			}
		}
	}

	/// <summary>
	/// Single-unit form of the method above. The entity must exist and be a Unit, otherwise the
	/// cast throws.
	/// </summary>
	public void clearUnitThatIsInVillage(int unitID) {
		Team attackerTeam = Singleton<BattleMap>.Instance.getAttackerTeam();
		Unit unit = (Unit)Singleton<EntityManager>.Instance.getEntityFromID(unitID);
		BuildingResource buildingResource = unit.getBuildingAssociated() as BuildingResource;
		if (buildingResource != null) {
			buildingResource.getCollector().take(unit.unitModel.HousingSpace);
			attackerTeam.removeUnitAtGamePlay(unit);
		}
	}

	/// <summary>
	/// Does nothing unless isAtMyBase holds, meaning there is no move or the last one has come
	/// home. It builds a ReadyToSend army move to the destination node that waits and then returns,
	/// carrying unitInfoController.clone().
	/// </summary>
	public void sendUnitsTo(string nodeDestinationID) {
		BigMap instance = Singleton<BigMap>.Instance;
		string mainPlayerNodeID = instance.getMainPlayerNodeID();
		if (!isAtMyBase()) {
			return;
		}
		Point originPos = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
		BigMapNodeInfo nodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(nodeDestinationID);
		// The completion time is now plus BIG_MAP_MOVE_WAIT_SEC plus the travel duration. For
		// example, now 1000, wait 5 and travel 60 give 1065.
		moveInfo = Singleton<BigMap>.Instance.getMoveController().createAndRegisterUnitMove(AdminID.getNextValidID(), TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), mainPlayerNodeID, nodeDestinationID, originPos, nodeInfo.cell, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.WaitThenReturn, SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue + BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, originPos, nodeInfo.cell), unitInfoController.clone(), true);
		if (moveInfo == null) {
			Debug.Log("moveINFO null " + moveInfo);
		}
		// The units leave the base here: the record and the spawned units are cleared, and from
		// now on the counts come from moveInfo.
		clearUnitsForAttack();
		setUnitsSentToAttack(true);
		// Outside the tutorial, the move is sent as JSON through the game client.
		if (!Singleton<GameInfo>.Instance.playingTutorial) {
			string bigMapMoveInfoAsJSON = GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo);
			GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.DebugCreateMove, bigMapMoveInfoAsJSON);
		}
	}

	/// <summary>
	/// Same steps as sendUnitsTo, but it adopts a move built elsewhere instead of creating one.
	/// </summary>
	public void sendUnitsMoveInfo(BigMapUnitMoveInfo moveInfoOther) {
		if (!isAtMyBase()) {
			return;
		}
		moveInfo = moveInfoOther;
		if (moveInfo == null) {
			Debug.Log("moveINFO null " + moveInfo);
		}
		clearUnitsForAttack();
		setUnitsSentToAttack(true);
		if (!Singleton<GameInfo>.Instance.playingTutorial) {
			string bigMapMoveInfoAsJSON = GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo);
			GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.DebugCreateMove, bigMapMoveInfoAsJSON);
		}
	}

	public bool areUnitsInstantiated() {
		return unitsInstantiated;
	}

	public void setUnitsSentToAttack(bool sent) {
		unitsSentToAtk = sent;
	}

	/// <summary>
	/// Marks the army as sent and takes the moved units off the base. If the total counts match,
	/// everything is cleared. Otherwise, for each recorded type, as many units of that type as the
	/// move carries are removed from the record and despawned.
	/// </summary>
	public void identifyWitchUnitsAreSentToAttack(BigMapUnitMoveInfo bigMapMoveInfo) {
		setUnitsSentToAttack(true);
		UnitInfoController sentUnitInfoController = bigMapMoveInfo.unitInfoController;
		int count = unitInfoController.getCount();
		int sentCount = sentUnitInfoController.getCount();
		if (count == sentCount) {
			clearUnitsForAttack();
		} else {
			IList<TID> tIDs = unitInfoController.getTIDs();
			for (int i = 0; i < tIDs.Count; i++) {
				TID tID = tIDs[i];
				int sentOfTID = sentUnitInfoController.getCount(tID);
				int ofTID = unitInfoController.getCount(tID);
				// This works out to sentOfTID. With 5 of a type at base and 3 sent, 5 - (5 - 3) =
				// 3 units are removed.
				int toRemove = ofTID - (ofTID - sentOfTID);
				while (toRemove-- > 0) {
					// Any unit of the type is taken. A null result simply skips that pass of the
					// loop.
					UnitInfoController.UnitInfo unitInfo = unitInfoController.findAnyUnitInfo(tID);
					if (unitInfo != null) {
						unitInfoController.removeUnitInfo(unitInfo.ID);
						clearUnitThatIsInVillage(unitInfo.ID);
					}
				}
			}
		}
	}

	public bool unitsSentToAttack() {
		return unitsSentToAtk;
	}

	/// <summary>
	/// Without this call, the two singletons keep referencing this object through their event
	/// handlers.
	/// </summary>
	public void dispose() {
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onUnitCreatedHandler;
	}
}
