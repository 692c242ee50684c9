/*
 * Builds move records of three kinds, unit, resource and base, through one generic builder. The
 * builder fills the shared fields and reconstructs progress from an absolute completion time. It
 * derives elapsedMove from the travel time still remaining before completeTime minus a wait
 * period, clamps it, and picks a MoveState from progress and direction. The public methods then
 * add the fields specific to each kind, and a non-null position group receives the finished
 * record.
 */
using System.Collections.Generic;
using UnityEngine;

public class BigMapMovesFactory
{
    public BigMapMovesFactory()
    {
    }

    /// <summary>
    /// T must be BigMapMoveInfo or a subclass with a parameterless constructor, which lets each
    /// public creator get back its own record type.
    /// </summary>
    private T createBigMapMoveInfo<T>(int ID,
                                        TID moveTID,
                                        string playerName,
                                        string playerID,
                                        string nodeOriginID,
                                        string nodeDestID,
                                        Point origin,
                                        Point destination,
                                        BigMapMoveInfo.Action actionOnStart,
                                        BigMapMoveInfo.Action actionOnComplete,
                                        double completeTime,
                                        BigMapPositionGroup posGroup) where T : BigMapMoveInfo, new()
    {


        T moveInfoParsed = new T();

        moveInfoParsed.moveID = ID;
        moveInfoParsed.name = playerName;
        moveInfoParsed.playerID = playerID;
        moveInfoParsed.moveTID = moveTID;
        moveInfoParsed.nodeOriginID = nodeOriginID;
        moveInfoParsed.nodeDestinationID = nodeDestID;
        moveInfoParsed.origin = origin;
        moveInfoParsed.dest = destination;

        moveInfoParsed.completeTime = completeTime;
        moveInfoParsed.durationMove = BigMapExtensions.getDuration(moveTID, origin, destination);
        // comingBack is true when the destination node ID is the player's own ID.
        moveInfoParsed.comingBack = moveInfoParsed.playerID == nodeDestID;

        float durationMove = moveInfoParsed.durationMove;
        double nowSecTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
        // Moves that end in Destroy get no wait. Other moves treat the last BIG_MAP_MOVE_WAIT_SEC
        // seconds before completeTime as waiting rather than travel.
        float waitTimeSec = actionOnComplete == BigMapMoveInfo.Action.Destroy ? 0f : BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC").FloatValue;

        // Travel ends waitTimeSec before completeTime. For example, duration 30, completeTime
        // 1100, wait 5 and now 1080 give 30 - (1100 - 5 - 1080) = 15, which is halfway.
        moveInfoParsed.elapsedMove = durationMove - (float)(completeTime - waitTimeSec - nowSecTime);

        // With the same numbers at now 1100 the formula gives 35, so progress is capped at the
        // full duration.
        if (moveInfoParsed.elapsedMove > durationMove)
        {
            moveInfoParsed.elapsedMove = durationMove;
        }

        // A negative value means travel has not begun; completeTime is moved earlier by that
        // amount and elapsed is set to 0. For example, now 1050 with the same numbers gives -15,
        // so completeTime becomes 1085.
        if (moveInfoParsed.elapsedMove < 0)
        {
            moveInfoParsed.completeTime += moveInfoParsed.elapsedMove;
            moveInfoParsed.elapsedMove = 0;
        }

        // goingToBase is the negation of comingBack. The states are then tested in order: elapsed
        // 0 gives NotStarted in either direction. Otherwise, a full move gives WaitAtDest when
        // goingToBase and GoToOrigin when not, and a partial move gives GoToDest or GoToOrigin in
        // the same way.
        bool goingToBase = !playerID.Equals(nodeDestID);

        //START NOT YET
        if (moveInfoParsed.elapsedMove == 0)
        {
            moveInfoParsed.moveState = BigMapMoveInfo.MoveState.NotStarted;
        }
        //ARRIVED TO DEST WAITING
        else if (moveInfoParsed.elapsedMove >= moveInfoParsed.durationMove && goingToBase)
        {
            moveInfoParsed.moveState = BigMapMoveInfo.MoveState.WaitAtDest;
        }
        //COMING BACK ARRIVING TO BASE
        else if (moveInfoParsed.elapsedMove >= moveInfoParsed.durationMove && !goingToBase)
        {
            moveInfoParsed.moveState = BigMapMoveInfo.MoveState.GoToOrigin;
        }
        //GOING TO DEST 
        else if (moveInfoParsed.elapsedMove < moveInfoParsed.durationMove && goingToBase)
        {
            moveInfoParsed.moveState = BigMapMoveInfo.MoveState.GoToDest;
        }
        //COMING BACK GOING BASE
        else if (moveInfoParsed.elapsedMove < moveInfoParsed.durationMove && !goingToBase)
        {
            moveInfoParsed.moveState = BigMapMoveInfo.MoveState.GoToOrigin;
        }
        else
        {
            Debug.LogError("Unknow state!");
        }

        moveInfoParsed.actionOnStart = actionOnStart;
        moveInfoParsed.actionOnComplete = actionOnComplete;

        moveInfoParsed.posGroup = posGroup;

        // Each record gets its own empty boost list. The position group is only given the record
        // after every field is set.
        moveInfoParsed.boostsTimeStamps = new List<double>();

        if (posGroup != null)
        {
            posGroup.add(moveInfoParsed);
        }

        return moveInfoParsed;
    }

    /// <summary>
    /// Unlike the resource and base creators, this creator takes the TID from the caller, so travel
    /// duration follows the given unit TID.
    /// </summary>
    public BigMapUnitMoveInfo createBigMapUnitMoveInfo(int ID,
                                                         string playerName,
                                                         string playerID,
                                                         string nodeOriginID,
                                                         string nodeDestID,
                                                         Point origin,
                                                         Point destination,
                                                         BigMapMoveInfo.Action actionOnStart,
                                                         BigMapMoveInfo.Action actionOnComplete,
                                                         double completeTime,
                                                         UnitInfoController unitInfoController,
                                                         TID moveUnitTID,
                                                         BigMapPositionGroup posGroup)

    {
        BigMapUnitMoveInfo unitMoveInfoParsed = createBigMapMoveInfo<BigMapUnitMoveInfo>(ID, moveUnitTID, playerName, playerID, nodeOriginID, nodeDestID,
                                                                                             origin, destination, actionOnStart, actionOnComplete, completeTime, posGroup);
        unitMoveInfoParsed.unitInfoController = unitInfoController;

        return unitMoveInfoParsed;
    }

    public BigMapResourceMoveInfo createBigMapResourceMoveInfo(int id,
                                                                string playerName,
                                                                string playerID,
                                                                string nodeOriginID,
                                                                string nodeDestID,
                                                                Point origin,
                                                                Point dest,
                                                                BigMapMoveInfo.Action actionOnStart,
                                                                BigMapMoveInfo.Action actionOnComplete,
                                                                double completeTime,
                                                                int goldReward,
                                                                int foodReward,
                                                                int gemsReward,
                                                                IList<ChestModel> chestM,
                                                                BigMapPositionGroup posGroup)
    {
        var resourceMoveInfo = createBigMapMoveInfo<BigMapResourceMoveInfo>(id, TID.TID_BIG_MAP_MOVABLE_RESOURCE, playerName, playerID, nodeOriginID, nodeDestID,
                                                                                            origin, dest, actionOnStart, actionOnComplete, completeTime, posGroup);
        resourceMoveInfo.goldReward = goldReward;
        resourceMoveInfo.foodReward = foodReward;
        resourceMoveInfo.gemsReward = gemsReward;
        resourceMoveInfo.chestsModels = chestM;
        // Picks the cart level whose gold, food and gem flags match exactly which rewards are
        // positive. The loop does not stop at a match, so with several matches the last one wins,
        // and with no match cartModel is not set here.
        var allCart = BaseModel<CartModel>.getAllLevelsByTID(TID.TID_RESOURCE_KART);
        for(int i = 0; i < allCart.Count;i++)
        {
            if (((goldReward > 0) == allCart[i].ContaintGold) &&
                ((foodReward > 0) == allCart[i].ContaintFood) &&
                ((gemsReward > 0) == allCart[i].ContaintGem))
            {
                resourceMoveInfo.cartModel = allCart[i];
            }
        }
        return resourceMoveInfo;
    }

    public BigMapMoveInfo createBigMapBaseMoveInfo(int id,
                                                      string playerName,
                                                      string playerID,
                                                      string nodeOriginID,
                                                      string nodeDestID,
                                                      Point origin,
                                                      Point dest,
                                                      BigMapMoveInfo.Action actionOnStart,
                                                      BigMapMoveInfo.Action actionOnComplete,
                                                      double completeTime)
    {
        // Base moves use the fixed movable-base TID and join no position group.
        BigMapMoveInfo moveInfo = createBigMapMoveInfo<BigMapMoveInfo>(id, TID.TID_BIG_MAP_MOVABLE_BASE, playerName, playerID, nodeOriginID, nodeDestID,
                                                                      origin, dest, actionOnStart, actionOnComplete, completeTime, null);
        return moveInfo;
    }
}
