/*
 * Holds the state of one unit, resource or base movement between two map nodes. Progress is kept
 * as durationMove and elapsedMove, alongside the phase and the start and complete actions. The
 * helper methods derive progress from those two values. A move whose destination node ID equals
 * its owner's playerID is treated as heading back to the owner.
 */
using System.Collections.Generic;

public class BigMapMoveInfo
{
    public string playerID;
    public string name;
    public int moveID;
    public TID moveTID;

    public string nodeOriginID;
    public string nodeDestinationID;
    public Point origin;
    public Point dest;

    public double completeTime;
    public MoveState moveState;
    public Action actionOnComplete;
    public Action actionOnStart;
    public IList<double> boostsTimeStamps;
    public float durationMove;  //origin to dest
    public float elapsedMove;

    public bool comingBack;
    public bool applyBoostNextFrame;
    public int boostTimes;
    public BigMapPositionGroup posGroup;

    public enum MoveState
    {
        NotStarted,
        GoToDest,
        GoToOrigin,
        WaitAtDest,
        ToBeDestroyed
    }

    public enum Action
    {
        SendInmediate,
        ReadyToSend,
        SendWhenBigMapLoads,
        WaitThenReturn,
        Destroy,
        Occupy,
        MoveWaitTimeFinished,
        MoveCancel,
        MoveRecall,
        MoveOnNodeDestroyed,
        MoveOnFinishScout
    }

    public bool isMainPlayer()
    {
        return playerID.Equals(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
    }

    public bool arrivedAtOwnerBase()
    {
        return nodeDestinationID.Equals(playerID) && elapsedMove >= durationMove;
    }

    public bool isMoving()
    {
        return elapsedMove < durationMove;
    }

    public bool toDest()
    {
        return !nodeDestinationID.Equals(playerID);
    }

    /// <summary>
    /// Returns elapsed over duration; for example, 15 of 30 gives 0.5. A durationMove of 0 makes
    /// the float division yield NaN or infinity rather than throw.
    /// </summary>
    public float getNormalizedDone()
    {
        return elapsedMove / durationMove;
    }
}
