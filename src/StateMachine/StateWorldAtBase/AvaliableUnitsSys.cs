/*
 * Base for the attack and scout unit systems. It holds in moveInfo the one big-map move their
 * units are currently on. isAtMyBase counts a missing move, or one that has arrived home, as being
 * at base, and the subclasses check it before sending. sendUnitMoveToMyBase replaces that move in
 * the move controller with a return trip. For cancel, recall or finished-scout reasons, it also
 * sends the move through the game client.
 */
using System.Runtime.InteropServices;

public abstract class AvaliableUnitsSys {
	protected BigMapUnitMoveInfo moveInfo;

	protected AvaliableUnitsSys() {
	}

	public void setBigMapMoveInfo(BigMapUnitMoveInfo moveInfo) {
		this.moveInfo = moveInfo;
	}

	public bool isAtMyBase() {
		return moveInfo == null || moveInfo.arrivedAtOwnerBase();
	}

	/// <summary>
	/// Needs moveInfo to be set, because its fields are read directly. Origin and destination are
	/// swapped to make the return trip, which ends in Destroy.
	/// </summary>
	public void sendUnitMoveToMyBase([Optional][DefaultParameterValue(null)] BigMapPositionGroup posGroup, [Optional][DefaultParameterValue(BigMapMoveInfo.Action.ReadyToSend)] BigMapMoveInfo.Action actionOnStart, [Optional][DefaultParameterValue(BigMapMoveInfo.Action.ReadyToSend)] BigMapMoveInfo.Action reasonSendingBack) {
		// Scales the travel time by the fraction of the outward trip still remaining, or uses the
		// full trip when the move is not going out. For example, 60 s of travel with 0.25
		// remaining returns in 15 s. A ReadyToSend start completes at once.
		float tripPart = 1f;
		if (moveInfo != null && moveInfo.moveState == BigMapMoveInfo.MoveState.GoToDest) {
			tripPart = moveInfo.getNormalizedRemaining();
		}
		int moveID = moveInfo.moveID;
		double completeTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
		completeTime += (double)(tripPart * BigMapExtensions.getDuration(moveInfo.moveTID, moveInfo.origin, moveInfo.dest));
		if (actionOnStart == BigMapMoveInfo.Action.ReadyToSend) {
			completeTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
		}
		BigMapMoveInfo move = Singleton<BigMap>.Instance.getMoveController().getBigMapMovesFactory().createBigMapUnitMoveInfo(moveID, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), moveInfo.nodeDestinationID, moveInfo.nodeOriginID, moveInfo.dest, moveInfo.origin, actionOnStart, BigMapMoveInfo.Action.Destroy, completeTime, moveInfo.unitInfoController, moveInfo.moveTID, posGroup);
		// Replaces the old move at its index in the controller, keeping the same moveID.
		Singleton<BigMap>.Instance.getMoveController().updateMoveInfoAt(Singleton<BigMap>.Instance.getMoveController().indxOfMoveInfo(moveInfo.moveID), move);
		if (reasonSendingBack == BigMapMoveInfo.Action.MoveCancel || reasonSendingBack == BigMapMoveInfo.Action.MoveRecall || reasonSendingBack == BigMapMoveInfo.Action.MoveOnFinishScout) {
			if (reasonSendingBack == BigMapMoveInfo.Action.MoveCancel) {
				string bigMapMoveInfoAsJSON = GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo);
				GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.DebugCancelMove, bigMapMoveInfoAsJSON);
			} else if (reasonSendingBack == BigMapMoveInfo.Action.MoveRecall || reasonSendingBack == BigMapMoveInfo.Action.MoveOnFinishScout) {
				string bigMapMoveInfoAsJSON2 = GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo);
				GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.DebugRecallMove, bigMapMoveInfoAsJSON2);
			}
		}
	}

	public BigMapUnitMoveInfo getMoveInfo() {
		return moveInfo;
	}

	/// <summary>
	/// Changes only what happens when the current move completes.
	/// </summary>
	public void setMoveInfoToWaitInMailBox() {
		moveInfo.actionOnComplete = BigMapMoveInfo.Action.Destroy;
	}
}
