/*
 * Runs the player's quest flow as a state machine over a list whose first entry is the current
 * quest. acceptQuest enters DoingAQuest. doAction feeds game actions into the quest's conditions
 * and calls checkQuests, which moves changed quests into the progressed and completed lists,
 * reports status to the client and raises events. A completed quest sets QuestComplete;
 * claimQuestReward pays it and enters waitForNextQuestAvaliable. isWaitingForNextQuestAvaliable
 * derives the state again from the next-quest time. setQuestGuyHistory must be called before
 * cancelCurQuest or isWaitingForNextQuestAvaliable, because both read the history.
 */
using GarnoVik.Game;
using System.Collections.Generic;
using UnityEngine;

public class QuestSys
{

    public enum State
    {
        NotDoingAQuest,
        DoingAQuest,
        QuestComplete,
    	waitForNextQuestAvaliable
    }
        
    

     /// <summary>
     /// Only index 0 is read, and each accept adds another entry; cancel and claim clear the whole
     /// list.
     /// </summary>
     IList<Quest> curQuests;
     /// <summary>
     /// Pending notification lists: quests stay here until a handler returns true or the battle map
     /// scene loads.
     /// </summary>
     IList<Quest> progressed;
     IList<Quest> completed;

     QuestGuyHistory questGuyHistory;

     bool triggerActionsActive;

     State state;

    /// <summary>
    /// A handler returns true to ask that the pending list it was given be cleared.
    /// </summary>
    public delegate bool QuestStateChanged(Quest quest);

    public event QuestStateChanged OnQuestStart;
    public event QuestStateChanged OnQuestCompleted;
    public event QuestStateChanged OnQuestProgressChanged;
    public event QuestStateChanged OnQuestClaimed;
    public event QuestStateChanged OnQuestCancel;

    public QuestSys()
    {
        progressed = new List<Quest>();
        completed = new List<Quest>(); 
        curQuests = new List<Quest>();
        triggerActionsActive = true;

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;

        state = State.NotDoingAQuest;

        

    }

    void onBattleMapSceneWasLoaded()
    {
        // On scene load the pending quests are notified again, then both lists are cleared
        // whatever the handlers return.
        questsProgressedNotity(progressed);
        questsCompletedNotity(completed);
        progressed.Clear();
        completed.Clear();

    }

    public void checkQuests()
    {
        checkForQuestChanged(progressed, completed);
        // Status is sent only when some quest progressed or completed; progressed may still hold
        // entries from earlier calls that no handler cleared.
        if(progressed.Count > 0)
        {
            Client.sendCmd(CMD.DebugQuestStatus, new string[] { GameStateVP400.getQuestStateNode(this).ToString() });
        }
        if (completed.Count > 0)
        {
            Debug.Log("state COMPLETE");
            // Entering QuestComplete makes isDoingAQuest false, so doAction ignores further
            // actions until the reward is claimed.
            state = State.QuestComplete;
            Client.sendCmd(CMD.DebugQuestStatus, new string[] { GameStateVP400.getQuestStateNode(this).ToString() });
        }
        questsProgressedNotity(progressed);
        questsCompletedNotity(completed);
    }

    public void triggerNotification()
    {
        if(progressed.Count > 0)
        {
            questsProgressedNotity(progressed);
        }
        if (completed.Count > 0)
        {
            questsCompletedNotity(completed);
        }
    }

    void questsCompletedNotity(IList<Quest> completed)
    {
        questsNotity(completed, OnQuestCompleted);
    }

    void questsProgressedNotity(IList<Quest> progressed)
    {
        questsNotity(progressed,OnQuestProgressChanged);
    }

    private void questsNotity(IList<Quest> quests,QuestStateChanged questStateChanged)
    {

        bool remove = false;
        if (questStateChanged != null)
        {
            for (int i = 0; i < quests.Count; i++)
            {
                // Invoking a multicast event returns only the last subscriber's result, so with
                // several handlers the earlier return values are lost.
                remove |= questStateChanged(quests[i]);
            }
        }

        if (remove)
        {
            quests.Clear();
        }

        

    }

    public void acceptQuest(Quest q)
    {
        this.state = State.DoingAQuest;
        curQuests.Add(q);
        if (OnQuestStart != null)
        {
            OnQuestStart(q);
        }
    }

    public void cancelCurQuest()
    {
        // Throws if no quest is current. The event fires before the state resets to
        // NotDoingAQuest, so handlers still see the old state.
        Quest q = curQuests[0];
        curQuests.Clear();
        questGuyHistory.selIndx = -1;
        Client.sendCmd(CMD.DebugQuestStatus, new string[] { GameStateVP400.getQuestStateNode(this).ToString() });
        if (OnQuestCancel != null)
        {
            OnQuestCancel(q);
        }
        state = State.NotDoingAQuest;
    }

    public void doActionDebug()
    {
        if (isDoingAQuest() && !(isThereAnyQuestToClaim()))
        {
            QuestContidion[] cons = getCurQuest().getConditions();
            for (int i = 0; i < cons.Length; i++)
            {
                if (cons[i].trigger((int)cons[i].getCondition(), cons[i].getActionData()))
                {
                    // Each call moves the value to 1 + 2 × value, capped at the complete value;
                    // with a complete value of 5 it goes 0, 1, 3, 5. Every condition passes
                    // trigger here because it is tested against its own condition and data.
                    int newValue = (1 + cons[i].getValue()*2);
                    newValue = (newValue > cons[i].getCompleteValue()) ? cons[i].getCompleteValue() : newValue;
                    cons[i].setValue(newValue);

                }
            }

            checkQuests();
        }

    }

    public void setTriggerActionsActive(bool active)
    {
        this.triggerActionsActive = active;
    }

    public void doAction(QuestContidion.ActionsE triggerCondition,string entityName,int value)
    {
        bool trigg = true;
        // Actions are ignored while triggering is switched off or when no quest is in progress,
        // which includes after completion.
        if (triggerActionsActive && (isDoingAQuest()))
        {
            QuestContidion[] cons = getCurQuest().getConditions();
            for (int i = 0; i < cons.Length; i++)
            {
                // trigg is overwritten for each condition, so checkQuests runs only when the last
                // condition matched.
                trigg = cons[i].trigger((int)triggerCondition, entityName);
                if (trigg)
                {
                    int newValue = cons[i].getValue() + value;
                    cons[i].setValue(newValue);
                }

            }

            if (trigg)
            {
				checkQuests();
            }

        }
    }

    public bool isThereAnyQuestToClaim()
    {
        return state == State.QuestComplete;
    }

    public void claimQuestReward()
    {
        // The list is cleared before ClaimQuestReward runs; that class gets the quest passed in
        // directly.
        Quest q = getCurQuest();
        q.setRewardClaimed(true);
        curQuests.Clear();
        new ClaimQuestReward(this,q);

        if (OnQuestClaimed != null)
        {
            OnQuestClaimed(q);
        }
        // The state is set after the claim, so ClaimQuestReward and the OnQuestClaimed handlers
        // still see QuestComplete.
        state = State.waitForNextQuestAvaliable;

        CustomEventsSystem.sendEvent_quest_finish(
            q.getQuestModel().Action , 
            q.getQuestModel().ActionData , 
            q.getQuestModel().ActionCount
        );

    }

    public bool checkForQuestChanged(IList<Quest> questsProgressed, IList<Quest> questsComplete)
    {
        bool hasQuestsChanged = false;
        
        for (int i = 0; i < curQuests.Count; i++)
        {
            Quest q = curQuests[i];
            // Unlocked quests have already completed and are skipped, so this method adds a quest
            // to the completed list at most once.
            if (!q.isUnlocked())
            {
                
                bool changed = false;
                bool complete = true;
                IList<QuestContidion> cons = q.getConditions();
                for (int x = 0; x < cons.Count; x++)
                {
                    QuestContidion c = cons[x];
                    // changed keeps only the last condition's flag, and each flag is reset once
                    // read. complete needs every condition to be complete, and isComplete throws
                    // on unsupported conditions.
                    changed = c.hasProgressed();
                    c.setHasProgressed(false);
                    complete &= c.isComplete();

                }
                // This value is assigned rather than accumulated, so the return value reflects the
                // last locked quest examined.
                hasQuestsChanged = changed || complete;
                if (complete)
                {
                    questsComplete.Add(q);
                    q.setUnlocked(true);
                }
                else if (changed)
                {
                    questsProgressed.Add(q);
                }

            }
        }

        return hasQuestsChanged;

    }


    public bool isDoingAQuest()
    {
        return state == State.DoingAQuest;
    }


	public bool isWaitingForNextQuestAvaliable()
	{
		// Reads questGuyHistory, so it must have been set. A positive remaining time forces
		// waitForNextQuestAvaliable, even from DoingAQuest. Otherwise DoingAQuest and
		// QuestComplete are kept and any other state becomes NotDoingAQuest.
		double timeLeft = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(questGuyHistory.nextQuestAvaliable);

		if (timeLeft > 0) {
			state = State.waitForNextQuestAvaliable;
		} else if (isDoingAQuest ()) {
			state = State.DoingAQuest;
		} else if (!isThereAnyQuestToClaim ()) {
			state = State.NotDoingAQuest;
		}

		return timeLeft > 0;

	}

    public Quest getCurQuest()
    {
        // Throws when the list is empty.
        return curQuests[0];
    }


    QuestModel getQuestModel(int questNum)
    {
        // Quest numbers are 1-based: quest 1 reads row 0 of the model table.
        int curQuestModel = questNum-1;
        IList<QuestModel> c= BaseModel<QuestModel>.getAllExcelRows();
        return c[curQuestModel];
    }

    public void preprocessBigMap(BigMap bigMap)
    {
        if (isDoingAQuest() && !(isThereAnyQuestToClaim()))
        {
            new QuestProcessor().preProcess(bigMap, getCurQuest());
        }
    }

    public void postprocessBigMap(BigMap bigMap)
    {
        if (isDoingAQuest())
        {
            // The graph is cleared only while the big map is open, before the processor runs.
            if (bigMap.bigMapOpen)
            {
                bigMap.clearGraph();
            }
            new QuestProcessor().postProcess(bigMap, getCurQuest());
        }

    }

    public bool isNodeATargetOfQuestSys(BigMapNodeInfo bigMapNodeInfo)
    {
        bool nodeInfoTarget = isDoingAQuest() && !(isThereAnyQuestToClaim());

        bool isTarget = nodeInfoTarget;

        if (nodeInfoTarget)
        {
            QuestModel q = getCurQuest().getQuestModel();
            string questModelNodePattern = q.ActionData;
            int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
            // Accepted node levels are relative to the player: at level 10 with offsets -1 and 2,
            // levels 9 through 12 inclusive match.
            int levelMin = q.MinNodeLevelPlus + playerLevel;
            int levelMax = q.MaxNodeLevelPlus + playerLevel;

            // A node must also have a TID listed in NodeTID and must not be the main player's own
            // node.
            isTarget &=
                (levelMin  <= bigMapNodeInfo.model.Level  && bigMapNodeInfo.model.Level <= levelMax) &&
                q.NodeTID.Contains(bigMapNodeInfo.model.TID.ToString()) &&
                !(bigMapNodeInfo.ID.Equals(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID()));
                 


            isTarget &= q.NodeTID.Contains(bigMapNodeInfo.model.TID.ToString());

        }

        return isTarget;
    }

    public void dispose()
    {
        OnQuestStart = null;
        OnQuestCompleted = null;
        OnQuestProgressChanged = null;
        OnQuestClaimed = null;
        OnQuestClaimed = null;
        OnQuestCancel = null;
	}

	public void setQuestGuyHistory(QuestGuyHistory questGuyHistory)
    {
        this.questGuyHistory = questGuyHistory;
    }

    public QuestGuyHistory getQuestGuyHistory()
    {
        return questGuyHistory;
    }
}
