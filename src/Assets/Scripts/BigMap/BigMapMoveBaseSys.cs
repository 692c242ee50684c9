/*
 * Drives relocation of the main player's base on the big map. createMoveBaseSelectionNode places a
 * selection node at a world position, tryToMove checks ActionConstraints and shows a confirmation
 * dialog, and onAcceptCreateMove turns the selected cell into a registered unit move, swaps the
 * selection node for a flag node and restarts the cooldown. While the cooldown runs, tryToMove
 * instead offers to pay gems to clear it, and a successful payment re-enters tryToMove. The
 * selection node, flag node and move are found again by fixed negative IDs rather than by stored
 * references, and cancelMove undoes the move through a second dialog.
 */
using System.Collections.Generic;

public class BigMapMoveBaseSys
{
    /// <summary>
    /// Node IDs are stored as the string forms of these numbers, e.g. "-1000", and every lookup in
    /// this class rebuilds that string.
    /// </summary>
    private const int NEGATIVE_ID_BASE_SELECTION = -1000;
    private const int NEGATIVE_ID_BASE_FLAG = -1001;
    private const int NEGATIVE_ID_BASE_MOVE = -1002;

	/// <summary>
	/// Absolute time, on GlobalTimePlanner's clock, at which another base move becomes allowed. It
	/// is set to 0 when gems are paid to clear the wait.
	/// </summary>
	private double coldDownCompleteTime;
    /// <summary>
    /// The move created by onAcceptCreateMove. It is set to null when a cancel is accepted.
    /// </summary>
    private BigMapMoveInfo moveInfo;
	
	public BigMapMoveBaseSys(double coldDownCompleteTime)
	{
		this.coldDownCompleteTime = coldDownCompleteTime;
    }

    public void setBigMapMoveInfo(BigMapMoveInfo moveInfo)
    {
        this.moveInfo = moveInfo;
    }

    public BigMapMoveInfo getBigMapMoveInfo()
    {
        return moveInfo;
    }

    public BigMapGraphNode createMoveBaseSelectionNode(UnityEngine.Vector2 worldPos)
    {
        Point point = worldPos.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
        // The previous selection node is removed first, so the later lookups by the selection ID
        // in tryToMove and onAcceptCreateMove refer to this new cell.
        removeMoveBaseNode();
        BigMapNodeInfo baseSelectionNodeInfo = createNodeInfo(NEGATIVE_ID_BASE_SELECTION.ToString(), TID.TID_BIG_MAP_NODE_MOVE_BASE, point);
        BigMapGraphNode graphNode = Singleton<BigMap>.Instance.createAndAddBigMapNode(baseSelectionNodeInfo);
        graphNode.setSelected(true);
        return graphNode;
    }
    private BigMapGraphNode createNodeFlag(Point destCell)
    {
        BigMapNodeInfo flagNodeInfo = createNodeInfo(NEGATIVE_ID_BASE_FLAG.ToString(), TID.TID_BIG_MAP_NODE_FLAG, destCell);
        BigMapGraphNode graphNode = Singleton<BigMap>.Instance.createAndAddBigMapNode(flagNodeInfo);
        return graphNode;
    }
    public void removeMoveBaseNode()
    {
        // When no node with the selection ID is on the graph, nothing is removed.
        BigMapNodeInfo baseSelectionNodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(NEGATIVE_ID_BASE_SELECTION.ToString());
        if (baseSelectionNodeInfo != null)
            Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(baseSelectionNodeInfo.ID, true);
    }
    public void removeFlagNode()
    {
        BigMapNodeInfo flagNodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(NEGATIVE_ID_BASE_FLAG.ToString());
        if (flagNodeInfo != null)
            Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(flagNodeInfo.ID, true);
    }
    public int gemsForColdDownSec()
    {
        // The gem price is derived from the remaining cooldown seconds, so it changes as time
        // passes. The cooldown dialog is given this method for both its text and its button
        // amount.
        return GlobalsModel.getGemsForTime(getRemainingColdDownSec());
    }
    public float getRemainingColdDownSec()
    {
        return (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(coldDownCompleteTime);
    }
    private void payGemsForMove()
    {
        // The cooldown is zeroed and tryToMove is re-run only when spendGems reports success. A
        // failed payment leaves the cooldown as it was.
        if (Singleton<GUIManager>.Instance.spendGems(gemsForColdDownSec()))
        {
            coldDownCompleteTime = 0d;
            tryToMove();
        }
    }
    public void tryToMove()
    {
        // When ActionConstraints rejects the move, no dialog is shown.
        bool canMove = ActionConstraints.checkCanCreateMoveBaseInfo(this);

        if (canMove)
        {
            bool isMoveBaseColdDownCompleted = SingletonEntity<GlobalTimePlanner>.Instance.isComplete(coldDownCompleteTime);

            if (!isMoveBaseColdDownCompleted)
            {
                GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();

                dialogInfo.headerText = TID.TID_TEXT_BIG_MAP_BASE_MOVE_CONFIRMATION_COLDDOWN_NOT_FINISH_HEADER;
                dialogInfo.mainText = TID.TID_TEXT_BIG_MAP_BASE_MOVE_CONFIRMATION_COLDDOWN_NOT_FINISH;
                // The gem count is formatted once here for the initial text. The same method is
                // also handed to methodUpdateText and buttonAmountMethod, with updateText on, so
                // the amount can be recomputed later.
                dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<count>", gemsForColdDownSec().ToString()));
                dialogInfo.methodUpdateText = gemsForColdDownSec;
                dialogInfo.updateText = true;
                dialogInfo.buttonAmountMethod = gemsForColdDownSec;
                dialogInfo.acceptMethod = payGemsForMove;

                Singleton<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
            }
            else
            {
                // Assumes createMoveBaseSelectionNode has already placed a selection node. That
                // node's cell becomes the destination filled into the <x> and <y> placeholders.
                var baseSelectionNodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(NEGATIVE_ID_BASE_SELECTION.ToString());
                var destCell = baseSelectionNodeInfo.cell;

                var text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE,
                    new KeyValuePair<string, string>("<x>", destCell.x.ToString()),
                    new KeyValuePair<string, string>("<y>", destCell.y.ToString()));

                GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();

                dialogInfo.oneButton = false;
                dialogInfo.headerText = TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE_HEADER;
                dialogInfo.mainText = TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE;
                dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<x>", destCell.x.ToString()));
                dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<y>", destCell.y.ToString()));
                dialogInfo.acceptMethod = onAcceptCreateMove;
                dialogInfo.cancelMethod = onCancel;

                Singleton<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
            }
        }
    }

    private void onAcceptCreateMove()
    {
        // The origin is the player's current map cell and the destination is read from the
        // selection node at accept time, not captured when the dialog opened.
        string idplayer = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Point origin = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();

        BigMapNodeInfo baseSelectionNodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(NEGATIVE_ID_BASE_SELECTION.ToString());

        Point destCell = baseSelectionNodeInfo.cell;


        MoveController moveController = Singleton<BigMap>.Instance.getMoveController();
        // The player ID is passed for both node arguments before the new move is registered.
        moveController.cancelMovesThatInvolveNodes(idplayer, idplayer);

        UnitInfoController unitInfoController = new UnitInfoController();

        // The move carries one TID_DONKEY unit under a fresh ID from AdminID.
        unitInfoController.addUnitInfo(AdminID.getNextValidID(), TID.TID_DONKEY, 1);

        // Complete time is now plus the BIG_MAP_MOVE_WAIT_SEC global plus the travel duration. For
        // example, now 1000, wait 5 and duration 30 give 1035, which the factory turns into
        // elapsed 0 and NotStarted. The destination node ID is passed as "-1", the move starts as
        // ReadyToSend and it ends with Occupy.
        moveInfo = Singleton<BigMap>.Instance.getMoveController().createAndRegisterUnitMove(NEGATIVE_ID_BASE_MOVE,
                                                                                            TID.TID_BIG_MAP_MOVABLE_BASE,
                                                                                            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(),
                                                                                            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(),
                                                                                            idplayer,
                                                                                            "-1",
                                                                                            origin,
                                                                                            destCell,
                                                                                            BigMapMoveInfo.Action.ReadyToSend,
                                                                                            BigMapMoveInfo.Action.Occupy,
                                                                                            (SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC").FloatValue + BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_BASE, origin, destCell)),
                                                                                            unitInfoController,
                                                                                            true,
                                                                                            null);
        // The new move is serialized to JSON and emitted as a DebugCreateMove command.
        GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.DebugCreateMove, GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo));

        // The selection node is replaced by a flag at the destination, and onAcceptCancelMove
        // later removes that flag by its fixed ID.
        removeMoveBaseNode();
        createNodeFlag(destCell);

        // The cooldown restarts from now using the BIG_MAP_MOVE_BASE_COLDDOWN_SEC global; for
        // example, now 1000 and a value of 3600 give 4600.
        coldDownCompleteTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BASE_COLDDOWN_SEC").NumberValue;
    }

    private void onCancel()
    {
    }

    private BigMapNodeInfo createNodeMoveBaseInfo(Point destCell)
    {
        return new BigMapNodeInfo()
        {
            ID = NEGATIVE_ID_BASE_SELECTION.ToString(),
            model = BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_MOVE_BASE),
            cell = destCell,
            playerName = "(" + destCell.x + " , " + destCell.y + ")"
        };
    }

    /// <summary>
    /// The node label is the model's Name, unless the model's UsePlayerName flag is set, in which
    /// case the main player's name is used.
    /// </summary>
    private BigMapNodeInfo createNodeInfo(string ID, TID TID, Point destCell)
    {
        BigMapNodeInfo nodeInfo = new BigMapNodeInfo();

        nodeInfo.ID = ID;
        nodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(TID);
        nodeInfo.cell = destCell;
        nodeInfo.playerName = nodeInfo.model.Name;

        if (nodeInfo.model.UsePlayerName)
        {
            nodeInfo.playerName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
        }

        return nodeInfo;
    }

    /// <summary>
    /// Reads the destination from the move registered under the move ID, so a move from
    /// onAcceptCreateMove must still be registered. The move is only cancelled if this dialog is
    /// accepted.
    /// </summary>
    public void cancelMove()
    {
        BigMapMoveInfo m = Singleton<BigMap>.Instance.getMoveController().getMoveInfo(NEGATIVE_ID_BASE_MOVE);
        Point p = new Point(m.dest.x, m.dest.y);

        string dialogHeaderText = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_COMFIRMATION_CANCEL_BASE_MOVE_HEADER);

        var text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_COMFIRMATION_CANCEL_BASE_MOVE,
                    new KeyValuePair<string, string>("<x>", p.x.ToString()),
                    new KeyValuePair<string, string>("<y>", p.y.ToString()));

        GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();

        dialogInfo.oneButton = false;
        dialogInfo.headerText = TID.TID_TEXT_BIG_MAP_COMFIRMATION_CANCEL_BASE_MOVE_HEADER;
        dialogInfo.mainText = TID.TID_TEXT_BIG_MAP_COMFIRMATION_CANCEL_BASE_MOVE;
        dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<x>", p.x.ToString()));
        dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<y>", p.y.ToString()));
        dialogInfo.acceptMethod = onAcceptCancelMove;
        dialogInfo.cancelMethod = onCancel;

        Singleton<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
    }

    /// <summary>
    /// Clears the local reference, removes the flag node and cancels the registered move. The
    /// cooldown set when the move was created is left unchanged.
    /// </summary>
    private void onAcceptCancelMove()
    {
        moveInfo = null;

        removeFlagNode();

        Singleton<BigMap>.Instance.getMoveController().cancelMoveInfo(NEGATIVE_ID_BASE_MOVE);

    }
    public void closeDialog()
    {
        if (Singleton<BothGUIManager>.Instance.getConfirmationDialog().isVisible())
        {
        }
    }
}
