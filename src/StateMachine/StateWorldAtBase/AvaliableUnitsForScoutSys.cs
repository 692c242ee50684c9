/*
 * Sends a single level-1 scouter from the main player's base to a big-map node. It builds a fresh
 * UnitInfoController holding one TID_SCOUTER, registers a scout move with the big map's move
 * controller and sends it through the game client as JSON. The move is kept in the inherited
 * moveInfo, so isAtMyBase stops another send until it has come home.
 */
using System;

public class AvaliableUnitsForScoutSys : AvaliableUnitsSys {
	public AvaliableUnitsForScoutSys() {
	}

	public void sendScouterTo(Point nodeDestinationCell) {
		BigMap instance = Singleton<BigMap>.Instance;
		string mainPlayerNodeID = instance.getMainPlayerNodeID();
		if (!isAtMyBase()) {
			return;
		}
		UnitInfoController unitInfoController = new UnitInfoController();
		unitInfoController.addUnitInfo(AdminID.getNextValidID(), TID.TID_SCOUTER, 1);
		Point originPos = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
		// The destination node is looked up by its cell here, whereas the army send uses a node
		// ID.
		BigMapNodeInfo nodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(nodeDestinationCell);
		// The move completes after the configured wait plus the scout's travel time, then waits
		// and returns.
		moveInfo = Singleton<BigMap>.Instance.getMoveController().createAndRegisterUnitMove(AdminID.getNextValidID(), TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), mainPlayerNodeID, nodeInfo.ID, originPos, nodeInfo.cell, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.WaitThenReturn, SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue + BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT, originPos, nodeInfo.cell), unitInfoController, true);
		string bigMapMoveInfoAsJSON = GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo);
		GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.DebugCreateMove, bigMapMoveInfoAsJSON);
	}
}
