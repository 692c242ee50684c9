/*
 * Closes out a finished quest and pays its gem reward as a resource move on the big map. The
 * constructor resets the quest giver's history, stores it back on questSys and reports the new
 * quest state to the server. It then calls getQuestReward, which finds the player and the
 * quest-giver cell nearest to them and passes both to checkAndSendResourceReward. That method
 * prices the gems, registers the move locally, may select it, and emits it to the server as JSON.
 * The two private methods share the movementSelected flag.
 */
using GarnoVik.Game;
using System.Collections.Generic;
using UnityEngine;

public class ClaimQuestReward
{

    /// <summary>
    /// Makes sure only the first move created during one claim gets selected on the big map;
    /// getQuestReward sets it back to false before each send.
    /// </summary>
    bool movementSelected;

    public ClaimQuestReward(QuestSys questSys , Quest quest)
    {

        // The history is edited on the returned object and then written back through
        // setQuestGuyHistory, so the get, edit and set steps must stay together.
        QuestGuyHistory questGuyHistory = questSys.getQuestGuyHistory();
        questGuyHistory.selIndx = -2;
        questGuyHistory.questRound = null;

        // Cooldown before the next quest is the current time in seconds plus the configured hour
        // count times HOUR_SEC; a setting of 2 gives now plus 2 * HOUR_SEC.
        questGuyHistory.nextQuestAvaliable = (int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BaseModel<GlobalsModel>.FindByName("NEXT_QUEST_AVALIABLE_HOURS",1).NumberValue*TimeUtils.HOUR_SEC;

        questSys.setQuestGuyHistory(questGuyHistory);

        // Sent after setQuestGuyHistory so the reported state already includes the cleared
        // selection, the cleared round and the new cooldown.
        Client.sendCmd(CMD.DebugQuestStatus, new string[] { GameStateVP400.getQuestStateNode(questSys).ToString() });

        getQuestReward(questSys,quest);

    }

    private void getQuestReward(QuestSys questSys , Quest quest)
    {

        Singleton<BattleMap>.Instance.addEffectAndPlay("Quest Complete", 0, 0, 0, 0, 0);

        string mainPlayerNodeID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Point mainPlayerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();

        // The move starts at the quest-giver cell closest to the player's current cell and ends at
        // the player's own cell.
        Point questGuyCell = QuestGuy.getClossestCellTo(mainPlayerCell);
        BigMapNodeInfo questGuyNodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(questGuyCell);

        QuestModel questModel = quest.getQuestModel();

        movementSelected = false;

        BigMapPositionGroup group = BigMapPositionGroup.create(null);
        // An empty string is passed as the origin node ID, so the origin of the move is given only
        // by questGuyCell.
        checkAndSendResourceReward(string.Empty, questGuyCell , mainPlayerNodeID, questModel,group);
    }

    private void checkAndSendResourceReward(string questGuyNodeID, Point questGuyCell, string mainPlayerNodeID, QuestModel questModel, BigMapPositionGroup group)
    {
        IList<ChestModel> chests = null;

        Player.PlayerInfo playerInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
        Point mainPlayerCell = playerInfo.getMapCell();
        // The gem amount depends only on the player's rank and the quest model's reward class.
        int gemsReward = QuestRewardClassModel.getReward(playerInfo.getRank(), questModel.RewardClass);
        Debug.LogError("gemsReward " + gemsReward);

        // Arrival time is now plus the travel duration between the two cells; gold and food are 0
        // and chests is null, so gems are the only payload.
        BigMapResourceMoveInfo resourceMoveInfoSending =
        Singleton<BigMap>.Instance.getMoveController().createAndRegisterResourceMove(AdminID.getNextValidID(), //moveId
                                                                                    Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(), //playerName
                                                                                    Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), //playerId
                                                                                    questGuyNodeID,
                                                                                    mainPlayerNodeID,
                                                                                    questGuyCell,
                                                                                    mainPlayerCell,
                                                                                    BigMapMoveInfo.Action.ReadyToSend,
                                                                                    BigMapMoveInfo.Action.Destroy,
                                                                                    SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_RESOURCE, questGuyCell, mainPlayerCell),
                                                                                    0, //gold
                                                                                    0, //food
                                                                                    gemsReward, //gems
                                                                                    chests,true,group
                                                                                    );

        // Selection happens only while the big map is open; otherwise the move is still registered
        // and sent, just not selected.
        if (Singleton<BigMap>.Instance.bigMapOpen && !movementSelected)
        {
            Singleton<BigMap>.Instance.getMoveController().setMoveInfoSelected(resourceMoveInfoSending.moveID, true);
            movementSelected = true;
        }

        // The server copy is built from the move that was just registered locally, so both carry
        // the same moveID.
        string resourceMoveJSON = GameStateVP400.getBigMapMoveInfoAsJSON(resourceMoveInfoSending);
        Client.emitCmd(CMD.DebugCreateMove, resourceMoveJSON);
    }

}
