/*
 * Keeps the live list of movable items on the big map and the ID of the selected move. New moves
 * are built through the moves factory, turned into scene objects by the item factory and added to
 * the list. The per-frame update applies pending boosts and then advances each item. Lookups scan
 * the list by move ID, TID, nodes or position. The selected ID (-1 for none) lets open and
 * setMoveInfoSelected move the camera to that move and mark it selected on the touch handler.
 * Removal and clearing destroy each item's GameObject along with its list entry.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik.Game;

public class MoveController
{
    private IList<MovableItem> movableItems;
    private MovableItemFactory movableItemFact;
    private BigMapMovesFactory moveFact;

    /// <summary>
    /// -1 means no selection. It is reset when the selected move is removed, so a refocus never
    /// targets a destroyed item.
    /// </summary>
    private int moveInfoSelectedID;
    /**
     * ID of the move that has been selected on the movable item menu
     * Used when scrolling between moves if a move is updated or cancelled
     */
    
    public MoveController(BigMap bigMap)
    {
        movableItems = new List<MovableItem>();
        movableItemFact = new MovableItemFactory(bigMap);
        moveFact = new BigMapMovesFactory();
        moveInfoSelectedID = -1;
    }
    
    /// <summary>
    /// Reopening the map moves the camera back to the selected move, but only if that move still
    /// exists in the list.
    /// </summary>
    public void open() {
        if (moveInfoSelectedID != -1) {
            movableItemSelChanged();
        }
    }

    /// <summary>
    /// Walks the list backwards. A boost flagged on the move info is applied before the item's own
    /// update, so the item advances with the shortened duration in the same frame.
    /// </summary>
    public void update(float dt) {
        int i = movableItems.Count;
        while (i-- > 0) {
            if (movableItems[i].moveInfo.applyBoostNextFrame) {
                applyBoost(movableItems[i].moveInfo);
            }
            movableItems[i].update(dt);
        }
    }

    public MovableItem createAndAddMovableItem(BigMapMoveInfo bigMapMoveInfo, int ID) {
        MovableItem movItem = movableItemFact.createMovableItem(bigMapMoveInfo, ID);
        movableItems.Add(movItem);
        return movItem;
    }
    
    public bool isMovementAt(Vector2 worldPos) {
        return getMovementAt(worldPos) != null;
    }
    
    /// <summary>
    /// Collects every item whose bounding circle contains worldPos. If the main player owns any of
    /// them, the first such item in list order wins; otherwise the first overlapping item. Returns
    /// null when nothing overlaps.
    /// </summary>
    public MovableItem getMovementAt(Vector2 worldPos) {
        List<MovableItem> items = new List<MovableItem>();
        for (int i = 0; i < movableItems.Count; i++) {
            if (Geometry.circleOverlapPoint(movableItems[i].position, movableItems[i].getBoundingRadius(), worldPos)) {
                items.Add(movableItems[i]);
            }
        }
        for (int i = 0; i < items.Count; i++) {
            if (items[i].getMoveInfo().isMainPlayer()) {
                return items[i];
            }
        }
        if (items.Count > 0)
            return items[0];
        return null;
    }

    public void clear() {
        for (int i = 0; i < movableItems.Count; i++) {
            GameObject.Destroy(movableItems[i].gameObject);
        }
        movableItems.Clear();
    }
    
    /// <summary>
    /// Keeps a move only if its origin or destination node ID equals the main player's ID. Removing
    /// while walking backwards keeps the remaining indices valid.
    /// </summary>
    public void clearMovesButInvolvesMainPlayer() {
        string playerid = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        int i = movableItems.Count;
        while (i-- > 0) {
            if (!movableItems[i].getMoveInfo().nodeOriginID.Equals(playerid) && !movableItems[i].getMoveInfo().nodeDestinationID.Equals(playerid)) {
                GameObject.Destroy(movableItems[i].gameObject);
                movableItems.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns the last matching move in list order, or null.
    /// </summary>
    public BigMapMoveInfo getMoveInfo(string playerId, string nodeDest, TID TID) {
        int i = movableItems.Count;
        while (i-- > 0) {
            if (movableItems[i].getMoveInfo().moveTID == TID &&
                movableItems[i].getMoveInfo().playerID.Equals(playerId) &&
                movableItems[i].getMoveInfo().nodeDestinationID.Equals(nodeDest)) {
                return movableItems[i].getMoveInfo();
            }
        }
        return null;
    }

    /// <summary>
    /// Example: a duration of 100 with a BIG_MAP_MOVE_BOOST value of 0.5 becomes 50, and
    /// completeTime moves 50 earlier. The flag is cleared first so the boost runs once. The
    /// timestamp is the planner's current time. The item is refreshed and the BoostMove command is
    /// sent with the move ID.
    /// </summary>
    private void applyBoost(BigMapMoveInfo moveInfo) {
        moveInfo.applyBoostNextFrame = false;
        moveInfo.boostsTimeStamps = moveInfo.boostsTimeStamps ?? new List<double>();
        moveInfo.boostsTimeStamps.Add(SingletonEntity<GlobalTimePlanner>.Instance.nowSec());
        float oldMovDur = moveInfo.durationMove;
        float newMovDur = moveInfo.durationMove * BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BOOST", 1).FloatValue;
        moveInfo.durationMove = newMovDur;
        moveInfo.completeTime -= oldMovDur - newMovDur;
        moveInfo.boostTimes++;
        MovableItem mItem = getMovableItemByID(moveInfo.moveID);
        mItem.applyBoost();
        Client.emitCmd(CMD.BoostMove, moveInfo.moveID.ToString());
    }
    
    /// <summary>
    /// Static variant that takes the boost time as an argument and does not touch items or send
    /// commands. It also rescales elapsedMove by the same ratio: 40 elapsed of 100 becomes 20 of
    /// 50, so progress stays at 40%.
    /// </summary>
    public static void applyBoostHelper(BigMapMoveInfo moveInfo, double timeStampSec) {
        moveInfo.applyBoostNextFrame = false;
        moveInfo.boostsTimeStamps = moveInfo.boostsTimeStamps ?? new List<double>();
        moveInfo.boostsTimeStamps.Add(timeStampSec);
        float oldMovDur = moveInfo.durationMove;
        float newMovDur = moveInfo.durationMove * BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BOOST", 1).FloatValue;
        moveInfo.durationMove = newMovDur;
        moveInfo.completeTime -= oldMovDur - newMovDur;
        float elapsedMove = moveInfo.elapsedMove * moveInfo.durationMove / oldMovDur;
        moveInfo.elapsedMove = elapsedMove;
        moveInfo.boostTimes++;
    }
    
    /// <summary>
    /// Removes only the first item with a matching move ID, then stops. The selection is cleared
    /// when that move was the selected one.
    /// </summary>
    public void removeAndDestroyMovableItem(BigMapMoveInfo moveInfo) {
        for (int i = 0; i < movableItems.Count; i++) {
            if (movableItems[i].moveInfo.moveID == moveInfo.moveID) {
                if (moveInfoSelectedID == moveInfo.moveID) {
                    moveInfoSelectedID = -1;
                }
                MovableItem mItem = movableItems[i];
                movableItems.RemoveAt(i);
                GameObject.Destroy(mItem.gameObject);
                break;
            }
        }
    }
    
    /// <summary>
    /// Returns the live internal list, the same object as getMoves; changes made through it alter
    /// the controller's state.
    /// </summary>
    public IList<MovableItem> getMovableItems() {
        return movableItems;
    }

    public MovableItem getMovableItemByID(int moveID) {
        for (int i = 0; i < movableItems.Count; i++) {
            if (movableItems[i].getMoveInfo().moveID == moveID) {
                return movableItems[i];
            }
        }
        return null;
    }

    public IList<MovableItem> getMoves() {
        return movableItems;
    }

    public BigMapMoveInfo getMoveInfo(int moveID) {
        MovableItem movItem = getMovableItemByID(moveID);
        if (movItem != null) {
            return movItem.getMoveInfo();
        }
        return null;
    }
    
    /// <summary>
    /// Matches by reference, so a move info with equal fields but a different instance is not
    /// found.
    /// </summary>
    public MovableItem getMovableItemOfMoveInfo(BigMapMoveInfo moveInfo) {
        for (int i = 0; i < movableItems.Count; i++) {
            if (movableItems[i].getMoveInfo() == moveInfo) {
                return movableItems[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the unit move info, creates its scene item and can mark it selected. The Unit March
    /// effect plays only for the main player's outgoing moves (not coming back) outside the
    /// tutorial.
    /// </summary>
    public BigMapUnitMoveInfo createAndRegisterUnitMove(int ID, TID unitMoveTID, string playerName, string playerID, string nodeOriginID, string nodeDestID, 
                                                        Point origin, Point destination, BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete,
                                                        double completeTime, UnitInfoController unitInfoController, bool markAsSeleted = false, BigMapPositionGroup pgroup = null) {
        BigMapUnitMoveInfo buInfo = moveFact.createBigMapUnitMoveInfo(ID, playerName, playerID, nodeOriginID, nodeDestID, origin, destination, actionOnStart, actionOnComplete,
                                                            completeTime, unitInfoController, unitMoveTID, pgroup);
        MovableItem mItem = createAndAddMovableItem(buInfo, ID);
        if (markAsSeleted) {
            mItem.setSelected(true);
            moveInfoSelectedID = ID;
        }
        if (buInfo.isMainPlayer() && !buInfo.comingBack && !Singleton<GameInfo>.Instance.playingTutorial){
            Singleton<BattleMap>.Instance.addEffectAndPlay("Unit March", 0, 0, 0, 0, 0);
        }
        return buInfo;
    }

    public BigMapResourceMoveInfo createAndRegisterResourceMove(int id, string playerName, string playerID, string nodeOriginID, string nodeDestID, Point origin,
                                                                Point dest, BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, double completeTime, int goldReward, 
                                                                int foodReward, int gemsReward, IList<ChestModel> chests, bool markAsSeleted = false, BigMapPositionGroup pgroup = null) {
        BigMapResourceMoveInfo brInfo = moveFact.createBigMapResourceMoveInfo(id, playerName, playerID, nodeOriginID, nodeDestID, origin, dest, actionOnStart, actionOnComplete,
                                                                        completeTime, goldReward, foodReward, gemsReward, chests, pgroup);
        MovableItem mItem = createAndAddMovableItem(brInfo, id);
        if (markAsSeleted) {
            mItem.setSelected(true);
            moveInfoSelectedID = id;
        }
        return brInfo;
    }

    /// <summary>
    /// With updateMovableItems false, only the ID is stored; the camera and touch selection are
    /// left as they are until open runs.
    /// </summary>
    public void setMoveInfoSelected(int ID, bool updateMovableItems = false) {
        moveInfoSelectedID = ID;
        if (updateMovableItems) {
            movableItemSelChanged();
        }
    }

    private void movableItemSelChanged() {
        MovableItem item = getMovableItemByID(moveInfoSelectedID);
        if (item != null) {
            followMovable(item);
        }
    }

    /// <summary>
    /// The camera moves to the item over 0.2 seconds. The touch handler clears its selection before
    /// selecting this item, so only one move ends up selected. The big map refresh is then told the
    /// grid cell under the item.
    /// </summary>
    private void followMovable(MovableItem movItem) {
        Vector2 posTarget = movItem.getPos();
        Camera.main.GetComponent<TouchCameraInertiaTest>().transitionMoveToPosIn(posTarget, 0.2f, 0f);
        
        //Required to update, TouchOnBigMap state and update the menu inside MovableItemGUI
        GameObject.Find("TouchOnBigMap").GetComponent<TouchOnBigMap>().unselectAll();
        GameObject.Find("TouchOnBigMap").GetComponent<TouchOnBigMap>().setMovementSelected(movItem, true);
        Point targetCell = posTarget.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
        Singleton<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(targetCell);
    }

    public bool needToSelect(int ID) {
        return ID == moveInfoSelectedID;
    }
    
    /// <summary>
    /// Returns the list position of the move, or -1. The position is valid for updateMoveInfoAt and
    /// cancelMoveAt until the list next changes.
    /// </summary>
    public int indxOfMoveInfo(int id) {
        for (int i = 0; i < movableItems.Count; ++ i) {
            if (movableItems[i].getMoveInfo().moveID == id) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// All four fields must match: TID, origin, destination and player ID. The first such item in
    /// list order is returned.
    /// </summary>
    public int indxOfMoveInfo(TID moveTID, Point origin, Point dest, string playerID) {
        for (int i = 0; i < movableItems.Count; ++i) {
            int check = 0;
            if (movableItems[i].getMoveInfo().moveTID == moveTID) check++;
            if (movableItems[i].getMoveInfo().origin == origin) check++;
            if (movableItems[i].getMoveInfo().dest == dest) check++;
            if (movableItems[i].getMoveInfo().playerID == playerID) check++;

            if (check == 4)
                return i;
        }
        return -1;
    }

    public void updateMoveInfoAt(int i, BigMapMoveInfo newMoveInfo) {
        movableItems[i].refreshState(newMoveInfo);
    }

    private void processCancelMoveInfo(BigMapMoveInfo moveInfo) {
        Debug.LogError("CANCEL NOT IMPLEMENTED");
    }
    
    /**
     * Cancels movements that have an entry(origin) or exit(Destination) at node nodeId  
     */   
    public void cancelMovesThatInvolveNodes(string nodeOriginId, string nodeDestinationID) {
        IList<BigMapMoveInfo> moveInfo = getMovesThatInvolve(nodeOriginId, nodeDestinationID);
        int i = moveInfo.Count;
        while (i-- > 0) {
            processCancelMoveInfo(moveInfo[i]);
        }
    }
    
    public bool cancelMoveById(int moveID) {
        int i = movableItems.Count;
        while (i-- > 0) {
            BigMapMoveInfo moveInfo = movableItems[i].getMoveInfo();
            if (moveInfo.moveID == moveID) {
                processCancelMoveInfo(moveInfo);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Has no bounds check: an index outside the list throws. Otherwise it always returns true.
    /// </summary>
    public bool cancelMoveAt(int i) {
        processCancelMoveInfo(movableItems[i].getMoveInfo());
        return true;
    }
    
    /// <summary>
    /// A move matches if either its origin or its destination matches, not both. Results come in
    /// reverse list order.
    /// </summary>
    public IList<BigMapMoveInfo> getMovesThatInvolve(string nodeOriginId, string nodeDestinationID) {
        IList<BigMapMoveInfo> moveInfo = new List<BigMapMoveInfo>();
        int i = movableItems.Count;
        while (i-- > 0) {
            BigMapMoveInfo movInfo = movableItems[i].getMoveInfo();
            if (movInfo.nodeOriginID == nodeOriginId || movInfo.nodeDestinationID == nodeDestinationID) {
                moveInfo.Add(movInfo);
            }
        }
        return moveInfo;
    }

    public void cancelMoveInfo(int moveInfoID) {
        for (int i = 0; i < movableItems.Count; ++ i) {
            if (movableItems[i].getMoveInfo().moveID == moveInfoID) {
                BigMapMoveInfo moveInfo = movableItems[i].getMoveInfo();
                processCancelMoveInfo(moveInfo);
                break;
            }
        }
    }
    
    public BigMapMovesFactory getBigMapMovesFactory() {
        return moveFact;
    }

    public int getMoveItemSelectedID() {
        return moveInfoSelectedID;
    }
}
