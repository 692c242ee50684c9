/*
 * Drives the quest-giver screen. On Start it reads the player's stored round of offered quests,
 * drawing a new round of three when none exists. It builds one QuestGraphNode per offer, marks any
 * accepted one as Doing, then raises OnChapterInfoLoaded so the window can build its buttons.
 * selectNode and setDoing both move a single tracked index, questGraphNodeSel. Accepting a quest
 * ends any current one, stores the chosen index, hands the quest to QuestSys and loads the big map
 * scene.
 */
using UnityEngine;
using GarnoVik.Game;
using System;
using GarnoVik.Loading;
using UnityEngine.SceneManagement;

public class QuestGuy : MonoBehaviour 
{
	private QuestSys 				questSys;
	private GUIQuestLogButton		questLogBtn;
	private QuestGraphNode[]		questGraphNodes;
	private int						questGraphNodeSel;

    public delegate void InfoLoaded();
    public event InfoLoaded OnChapterInfoLoaded;

    //-----------------------------------------------
    // Static Methods.
    //-----------------------------------------------
    /// <summary>
    /// return the span center.
    /// </summary>
    public static Point getClossestCellTo(Point bmCell)
	{
		// The cell is converted to sector grid space and each coordinate is rounded to the nearest
		// multiple of 3 (remainder 1 rounds down, 2 rounds up). For example, sector (7, 5) becomes
		// (6, 6), its origin is ((6-1)*15, (6-1)*15) = (75, 75), and adding (9, 7) returns (84,
		// 82).
		Point curSectorOrgGS = bmCell.gridSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int x = curSectorOrgGS.x;
		int y = curSectorOrgGS.y;
		int xRemainder = x % 3;
		int yRemainder = y % 3;
		int newX = 0;
		int newY = 0;
		if (xRemainder == 0 && yRemainder == 0){
			newX = x;
			newY = y;
		} else {
			if(xRemainder <= 1){
				newX = x - xRemainder;
			} else {
				newX = x + (3 - xRemainder);
			}
			if( yRemainder <= 1){
				newY = y - yRemainder;
			} else {
				newY = y + (3 - yRemainder);
			}
		}

		Point halfSec = new Point(9, 7);
		Point closestSectorOrigin = new Point((newX-1)*15, (newY-1)*15);
		return closestSectorOrigin + halfSec;
	}



	void Awake()
	{
		questLogBtn = GameObject.Find ("QuestLogButton").GetComponent<GUIQuestLogButton> ();
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer ();
		questSys = mainPlayer.getQuestSys ();
	}

	void Start()
	{
        speakWithPlayer();
	}
		
	void speakWithPlayer()
	{
		QuestGuyHistory questGuyHistory = questSys.getQuestGuyHistory ();
		// With no stored round, three offers are drawn for the player's level, none is marked
		// accepted (-1), and the result is written back. The history is a struct, so edits to this
		// copy are lost unless passed to setQuestGuyHistory.
		if (questGuyHistory.questRound == null) {

			int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
			questGuyHistory.questRound = QuestModel.getRandomGivenPlayerLevel (playerLevel, 3);
            questGuyHistory.selIndx = -1;
			questGuyHistory.nextQuestAvaliable = 0;
			questSys.setQuestGuyHistory (questGuyHistory);
			Client.sendCmd (CMD.DebugQuestStatus, GameStateVP400.getQuestStateNode (questSys).ToString ());
		}

		questGuyHistory = questSys.getQuestGuyHistory ();
        questGraphNodes = new QuestGraphNode[questGuyHistory.questRound.Length];
		for (int i = 0; i < questGuyHistory.questRound.Length; i++) {
			Quest q;
			// The accepted offer uses QuestSys's current quest object, whose conditions feed the
			// button's progress text, rather than a new Quest built from the model.
			if(questGuyHistory.selIndx == i){
                q = questSys.getCurQuest ();
			} else {
				q = new Quest(questGuyHistory.questRound[i]);
			}
            questGraphNodes[i] = new QuestGraphNode(q, i);
		}
        
        // Because questGraphNodeSel starts at 0, setDoing first resets node 0, then marks the
        // accepted node and keeps it as the tracked index.
        if (questGuyHistory.selIndx >= 0){
			setDoing(questGuyHistory.selIndx);
		}

        // This is raised from Start, which runs after every scene object's Awake, so
        // GUIChapterInfo's subscription made in its Awake is already in place.
        if (OnChapterInfoLoaded != null)
        {
            OnChapterInfoLoaded();
        }
    }

    public void acceptTheQuest()
    {
        // When a quest is already running, the switch waits for the player's confirmation in a
        // dialog; otherwise it goes through at once.
        bool doingAQuest = questSys.isDoingAQuest();
        if (doingAQuest)
        {
            GUIConfirmationDialogInfo m_GUIConfirmationDialogInfo = new GUIConfirmationDialogInfo();
            m_GUIConfirmationDialogInfo.oneButton = false;
            m_GUIConfirmationDialogInfo.headerText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_HEADER;
            m_GUIConfirmationDialogInfo.mainText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_TEXT;
            m_GUIConfirmationDialogInfo.acceptMethod = confirmAcceptTheQuest;
            Singleton<BothGUIManager>.Instance.showConfirmationDialog(m_GUIConfirmationDialogInfo);
        } else
        {
            confirmAcceptTheQuest();
        }
    }

    private void confirmAcceptTheQuest()
    {
        // A running quest is claimed if it has a reward to claim and cancelled otherwise, before
        // the new one is accepted.
        bool doingAQuest = questSys.isDoingAQuest();
        if (doingAQuest)
        {
            if (questSys.isThereAnyQuestToClaim())
            {
                questSys.claimQuestReward();
            }
            else
            {
                questSys.cancelCurQuest();
            }
        }

        QuestGuyHistory questGuyHistory = questSys.getQuestGuyHistory();
        // questGraphNodeSel comes from the last selectNode call; GUIChapterInfo keeps its accept
        // button hidden until a selection event arrives.
        questGuyHistory.selIndx = questGraphNodeSel;
        questSys.setQuestGuyHistory(questGuyHistory);
        Quest q = questGraphNodes[questGraphNodeSel].getQuest();
        questSys.acceptQuest(q);
        Client.sendCmd(CMD.DebugQuestStatus, GameStateVP400.getQuestStateNode(questSys).ToString());

        // Send the event to custom events
        CustomEventsSystem.sendEvent_quest_get(q.getQuestModel().Action, q.getQuestModel().ActionData, q.getQuestModel().ActionCount);

        questLogBtn.setAnimateWhenShow(true);
        Singleton<SceneManager>.Instance.loadBigMapScene();

        if (BattleMap.Instance != null) {
            BattleMap.Instance.addEffectAndPlay("Quest Pick Up", 0, 0);
        }
    }

	public QuestSys getQuestSys(){
		return questSys;
	}

    public QuestGraphNode[] getQuestOffers(){
        return questGraphNodes;
    }
	
    public void selectNode(int selIndx)
    {
        questGraphNodes[questGraphNodeSel].setSelected(false);
        questGraphNodeSel = selIndx;
		questGraphNodes[questGraphNodeSel].setSelected (true);
    }

    public void setDoing(int selIndx)
    {
        questGraphNodes[questGraphNodeSel].setState(QuestGraphNode.State.NotDoing);
        questGraphNodeSel = selIndx;
        questGraphNodes[questGraphNodeSel].setState(QuestGraphNode.State.Doing);
    }
    

	void OnDestroy()
	{
        // Nothing happens while reloading or quitting. Otherwise, if the player has a scout units
        // system, its units are sent back to base, EndScout is sent through Client and subscribers
        // are dropped.
        if (StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }
        AvaliableUnitsForScoutSys avaliableUnitsForScoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys();
        if (avaliableUnitsForScoutSys != null)
        {
            avaliableUnitsForScoutSys.sendUnitMoveToMyBase(null, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.MoveOnFinishScout);
            Client.sendCmd(CMD.EndScout);
            OnChapterInfoLoaded = null;
        }
    }
}
