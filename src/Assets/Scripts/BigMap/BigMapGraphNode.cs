/*
 * Mirrors one big-map node record into visuals and timers: listeners subscribe to the change
 * events, and each countdown in the record (shield, fire, dead, online, under attack, next quest)
 * is scheduled as a delayed telegram the node sends to itself, so that handleMessage runs when it
 * expires. Awake must run before init, because init loads animations through the animation system
 * Awake builds. init places the node, registers it with EntityManager, arms the timers and picks a
 * quest state. Quest-guy nodes then follow QuestSys claim and cancel events. finalize cancels
 * pending telegrams and drops subscriptions.
 */
using System;
using GarnoVik.Loading;
using UnityEngine;
using C5;

public class BigMapGraphNode : GraphNodeEntity
{

    public const float BIG_MAP_GRAP_NODE_BOUNDING_RAD = 0.6f;
    /// <summary>
    /// Passed to base.init in init as this node's bounding radius.
    /// </summary>
    public const float BIG_MAP_GRAP_NODE_TOUCH_BOUNDING_RAD = 0.8f;

    /// <summary>
    /// Index order matters: slots 0 to 3 are the animations for not doing, doing, claim and wait.
    /// Each name is also appended to the model's ExportName to find clips, and slot 0 is shown as
    /// soon as it loads.
    /// </summary>
    private static readonly string[] nodeAnims = new String[] { "not_doing_quest", "doing_quest", "claim_quest", "wait_quest" };

    public event NodeStringPropChanged OnNodeNameChanged;
    public event NodeLevelChanged OnNodeLevelChanged;
    public event NodeBoolPropChanged OnNodeSelectedChanged;
	public event NodeStringPropChanged OnNodeCapturedChanged;
    public event NodeBoolPropChanged OnNodeTargetedByTargetSys;
	public event NodeTileChanged OnNodeTileChanged;
	public event NodeDoublePropChanged OnNodeOnlineChanged;
	public event NodeDoublePropChanged OnShieldTimeChanged;
	public event NodeDoublePropChanged OnDeadTimeChanged; 
	public event NodeDoublePropChanged OnFireTimeChanged;
	public event NodeDoublePropChanged OnUnderAttackTimeChanged;
	public event NodeDoublePropChanged OnNodeTimeChanged;
	private NodeState state;
	protected BigMapNodeInfo bigMapNodeInfo;


    /// <summary>
    /// Slot numbers into telegramHandler; Len (6) sizes the array, so each countdown owns exactly
    /// one pending-message slot.
    /// </summary>
    private enum TeleGramIndx : byte {
        ShieldCt = 0x00,
        FireCt,
        DeadCt,
        UnderAttack,
        OnlineCt,
        QuestAvaliable,
        Len,
    }

    /// <summary>
    /// Quest-guy display states chosen by setState and the quest callbacks; each non-Normal state
    /// maps to one nodeAnims entry.
    /// </summary>
    public enum NodeState
    {
        Normal,
        NotDoingAQuest,
        DoingAQuest,
        ClaimAQuest,
		waitForNextQuestAvaliable
    };

    private bool selected;
    private bool questBadgeTarget;
    /// <summary>
    /// Set by loadAnimations when at least one clip was found; finalize only tears down the
    /// animation system and quest subscriptions when it is true.
    /// </summary>
    private bool isAnimation;

	private BuildingAnimatorSystem animSys;
	private Color nameColor;
	private Color levelColor;

    public delegate void NodePropChanged();
    public delegate void NodeStateChanged(NodeState state);
    public delegate void NodeStringPropChanged(string name);
    public delegate void NodeBoolPropChanged(bool selected);
	public delegate void NodeDoublePropChanged(double prop); 
	public delegate void NodeLevelChanged(int level);
	public delegate void NodeTileChanged(Point newTile);
    public delegate void NodeRingChanged(bool show, Color color);
    public delegate void NodeColorChanged(Color color);

	/// <summary>
	/// One handle per TeleGramIndx slot, null while nothing is pending. The array itself stays null
	/// for environment nodes, which turns every setupTimerFor call into a no-op.
	/// </summary>
	private IPriorityQueueHandle<Telegram>[] telegramHandler; 

	public BigMapGraphNode() : base() {}

	/// <summary>
	/// Builds the animation system on the child named "Sprite"; loadAnimations in init depends on
	/// it.
	/// </summary>
	private void Awake()
	{
		base.awake();
		Transform sprite = transform.Search<Transform>("Sprite");
		animSys = new BuildingAnimatorSystem(sprite);
		animSys.setTransform(sprite);
	}
	
	public string getNodeID() { return bigMapNodeInfo.ID; }
    /// <summary>
    /// Order matters: the record must be stored before the cell and model are read, and the default
    /// state is set before setState, so non-quest-guy nodes keep NotDoingAQuest.
    /// </summary>
    public virtual bool init(BigMap world, BigMapNodeInfo bigMapNodeInfo, bool questBadgeTarget)
    {
        base.init(world, BIG_MAP_GRAP_NODE_TOUCH_BOUNDING_RAD, AdminID.getNextValidID()); 
        this.bigMapNodeInfo = bigMapNodeInfo;
        this.cell = bigMapNodeInfo.cell;
        // Converts the grid cell to a world position using the big-map grid spacing.
        Vector2 pos = GridExtensions.gridSpaceToWorldSpace(cell, Constants.BIG_MAP_GRID_SPACE);
        setPos(pos);
        this.questBadgeTarget = questBadgeTarget;
        loadAnimations();
        Singleton<EntityManager>.Instance.registerEntity(this);
		state = NodeState.NotDoingAQuest;

        QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
		setupCompleteTimes(questSys);
		setState(questSys);
        return true; 
    }

	private void setupCompleteTimes(QuestSys questSys)
	{
		// Environment nodes get no handle array, so timers are never armed for them, not even
		// later by updateNode.
		if (bigMapNodeInfo.model.isEnv())
			return;
		
		telegramHandler = new IPriorityQueueHandle<Telegram>[(byte)TeleGramIndx.Len];
		setupTimerFor(TeleGramIndx.ShieldCt, bigMapNodeInfo.shieldCompleteTime, MessageType.Msg_BMNodeShieldFinish);
		setupTimerFor(TeleGramIndx.FireCt, bigMapNodeInfo.fireCompleteTime, MessageType.Msg_BMNodeFireFinish);
		setupTimerFor(TeleGramIndx.DeadCt, bigMapNodeInfo.deadCompleteTime, MessageType.Msg_BMNodeDeadFinish);
		// The online value is treated as a completion time like the others.
		setupTimerFor(TeleGramIndx.OnlineCt, bigMapNodeInfo.online, MessageType.Msg_BMNodeOnlineFinish);
		setupTimerFor(TeleGramIndx.UnderAttack, bigMapNodeInfo.underAttack, MessageType.Msg_BMNodeUnderAttackFinish);
	}

    /// <summary>
    /// Pushes the full current record to listeners. The calls are not null-checked, so every event
    /// raised here needs a subscriber first. Quest-guy nodes skip all but selection.
    /// </summary>
    public void triggerAllVisuals()
    {
		if (!bigMapNodeInfo.model.isQuestGuy())
		{
			OnNodeNameChanged(bigMapNodeInfo.playerName);
			OnNodeLevelChanged(bigMapNodeInfo.model.Level);
			OnNodeOnlineChanged(bigMapNodeInfo.online);
			OnNodeCapturedChanged(bigMapNodeInfo.capturedId);
			OnNodeTargetedByTargetSys(isQuestBadgeTarget());
			OnNodeTileChanged(bigMapNodeInfo.cell);

			OnShieldTimeChanged(bigMapNodeInfo.shieldCompleteTime);
			OnDeadTimeChanged(bigMapNodeInfo.deadCompleteTime);
			OnFireTimeChanged(bigMapNodeInfo.fireCompleteTime);
			OnUnderAttackTimeChanged(bigMapNodeInfo.underAttack); 
		}

        OnNodeSelectedChanged(selected); //update entities selection in modal
    }

	/// <summary>
	/// Unsubscribes itself, so it runs once per subscription. A badge target clears its flag and
	/// notifies listeners; a quest guy returns to the not-doing animation.
	/// </summary>
	private bool onQuestCancel(Quest quest)
	{
		QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys(); 
		if (questBadgeTarget)
		{
			questSys.OnQuestCancel -= onQuestCancel;
			questBadgeTarget = false;
			if (OnNodeTargetedByTargetSys != null)
				OnNodeTargetedByTargetSys(questBadgeTarget);
		}
		else if (bigMapNodeInfo.model.isQuestGuy())
		{
			questSys.OnQuestCancel -= onQuestCancel;
			setNotDoingAQuest();
		}
		return false;
	}

	/// <summary>
	/// After a reward is claimed, stops listening and moves to the wait state, which arms the
	/// next-quest timer.
	/// </summary>
	private bool onQuestReclaimed(Quest quest) //got reward
	{
		QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys(); 
		questSys.OnQuestClaimed -= onQuestReclaimed;
		setWaitForNextQuestAvalible(questSys);
		return false;
	}

    public BigMapNodeInfo getBigMapNodeInfo()
    {
        return this.bigMapNodeInfo;
    }

    /// <summary>
    /// Replaces the record without raising events or re-arming timers; updateNode is the path that
    /// does both.
    /// </summary>
    public void setBigMapNodeInfo(BigMapNodeInfo bigMapNodeInfo)
    {
        this.bigMapNodeInfo = bigMapNodeInfo;
    }

    public void setName(String name)
    {
        this.bigMapNodeInfo.playerName = name;
        if (OnNodeNameChanged != null)
            OnNodeNameChanged(name);
    }

    /// <summary>
    /// Level lives in the model, so the model is refetched with the same TID at the new level.
    /// </summary>
    public void setLevel(int nodeLvl)
    {
        bigMapNodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(bigMapNodeInfo.model.TID, nodeLvl);

        if (OnNodeLevelChanged != null)
            OnNodeLevelChanged(nodeLvl);
    }


    public void setSelected(bool sel)
    {
        // The early return stops repeat events and repeat PVEBigMapNodeSelected objects when the
        // value is unchanged.
        if (this.selected == sel)
            return;
        this.selected = sel;
        if (OnNodeSelectedChanged != null)
            OnNodeSelectedChanged(this.selected);

        new PVEBigMapNodeSelected(this);
    }
	/// <summary>
	/// Keeps the entity's cell and the record's cell in step, then notifies tile listeners.
	/// </summary>
	public void setCell(Point newCell)
	{
		cell = newCell; 
		bigMapNodeInfo.cell = newCell;
		if (OnNodeTileChanged != null)
			OnNodeTileChanged(newCell);
	}
    public bool isSelected()
    {
        return this.selected;
    }

    public bool isQuestBadgeTarget()
    {
        return this.questBadgeTarget;
    }

	private void setNotDoingAQuest()
	{
		state = NodeState.NotDoingAQuest;		
		animSys.setAnim(nodeAnims[0], 0);
	}

	private void setDoingAQuest()
	{
		state = NodeState.DoingAQuest;
		animSys.setAnim(nodeAnims[1],0);
	}

	/// <summary>
	/// Arms the QuestAvaliable timer for the quest guy's next-availability time; on expiry
	/// handleMessage returns the node to NotDoingAQuest. If that time has already passed, the delay
	/// is 0 or less, no telegram is scheduled, and the node stays in the wait state.
	/// </summary>
	private void setWaitForNextQuestAvalible(QuestSys questSys)
	{
		double t = questSys.getQuestGuyHistory().nextQuestAvaliable;
        double d = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(t);
        Debug.Log("Remaining: "+d);
        setupTimerFor(TeleGramIndx.QuestAvaliable, t, MessageType.Msg_NextQuestAvaliable);
		state = NodeState.waitForNextQuestAvaliable;
		animSys.setAnim(nodeAnims[3],0);
	}

	private void setClaimAQuest()
	{
		state = NodeState.ClaimAQuest;
    	animSys.setAnim(nodeAnims[2],0);
	}
    
	public bool isNormal() { return state == NodeState.Normal; }
	public bool isNotDoingAQuest(){ return state == NodeState.NotDoingAQuest; }
	public bool isDoingAQuest() { return state == NodeState.DoingAQuest; }
	public bool isClaimAQuest() { return state == NodeState.ClaimAQuest; }
    /// <summary>
    /// For quest guys the priority is claim, then doing, then waiting, then idle. Only the claim
    /// branch subscribes to OnQuestClaimed and only the doing branch to OnQuestCancel. Other nodes
    /// subscribe to cancel only while they are a badge target.
    /// </summary>
    public void setState(QuestSys questSys)
    {
		if (bigMapNodeInfo.model.isQuestGuy())
		{
			if (questSys.isThereAnyQuestToClaim())
			{
				questSys.OnQuestClaimed += onQuestReclaimed;
				setClaimAQuest();
			}
			else if (questSys.isDoingAQuest())
			{
				questSys.OnQuestCancel += onQuestCancel;
				setDoingAQuest();
			}
			else if (questSys.isWaitingForNextQuestAvaliable())
			{
				setWaitForNextQuestAvalible(questSys);
			}
			else
			{
				setNotDoingAQuest();
			}
		}
		else
		{
			if (questBadgeTarget)
				questSys.OnQuestCancel += onQuestCancel;
			if (OnNodeTargetedByTargetSys != null)
				OnNodeTargetedByTargetSys(questBadgeTarget);
		}
    }

    private void OnDestroy()
    {
        // Skipped during a game reload or application quit.
        if (StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        finalize();
    }

    public void finalize()
    {
        if (telegramHandler != null && Singleton<MessageDispatcher>.Instance != null)
        {
            // Deletes each pending telegram; exceptions are swallowed so one failure does not stop
            // the rest. Nulling the array makes a second finalize skip this block.
            for(int i = 0; i < telegramHandler.Length; ++i)
                if (telegramHandler[i] != null)
                    try
                    {
                        Singleton<MessageDispatcher>.Instance.DeleteMsg(telegramHandler[i]);
                    }
                    catch (Exception)
                    {
                    }
            telegramHandler = null;
        }
        // A selected node clears the whole map selection through the TouchOnBigMap object, if that
        // object exists.
        if (this.selected)
        {
            GameObject go = GameObject.Find("TouchOnBigMap");
            if (go != null)
            {
                TouchOnBigMap t = go.GetComponent<TouchOnBigMap>();
                if (t != null)
                    t.unselectAll();
            } 
        }

        if (this.isAnimation)
        {
            this.animSys.finalize();
            if (this.questBadgeTarget)
            {
                QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
                questSys.OnQuestCancel -= onQuestCancel;
            }
			if (bigMapNodeInfo.model.isQuestGuy()) {
				QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
				questSys.OnQuestCancel -= onQuestCancel;
				// The claim handler is removed only while a claim is still pending, which matches
				// the condition under which setState subscribed it.
				if (questSys.isThereAnyQuestToClaim())
					questSys.OnQuestClaimed -= onQuestReclaimed;
			}
        }
		// PVP nodes have their child sprite tint reset to white.
		if (bigMapNodeInfo != null && bigMapNodeInfo.model.isPVP()) {
			SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
			if (sr != null) {
				sr.color = Color.white;
			}
        }
    }

    /// <summary>
    /// Looks up ExportName plus "_" plus each state name; for example, a frame "hut" checks
    /// "hut_doing_quest". If any clip exists, updates are scheduled. Otherwise the plain frame
    /// named ExportName is assigned to the child sprite. loadAnimation returns true on every path,
    /// so ret stays true.
    /// </summary>
    public bool loadAnimations()
    {
        this.animSys.init(this);
        SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(this.bigMapNodeInfo.model.ExportNameBase);
        string frameName = this.bigMapNodeInfo.model.ExportName;
        bool ret = true;
        {
            string buildingName_anim = null;
            isAnimation = false;
             SpriteInfo.AnimationInfo animationInfo;

            Transform childSprite = base.transform.Find("Sprite").transform;

            for (int i = 0; i < nodeAnims.Length; i++)
            {
                buildingName_anim = frameName + "_" + nodeAnims[i];
                if (spriteInfo.animationsDic.TryGetValue(buildingName_anim, out animationInfo))
                {

                    ret = loadAnimation(buildingName_anim, nodeAnims[i],spriteInfo);
                    if (i == 0 && ret == true)
                    {
                        animSys.setAnim(nodeAnims[0],0);
                        animSys.update(0);
                    }
                    isAnimation = true;
                }
            }
            if (isAnimation)
                animSys.scheduleUpdate();
            else
            {
                Sprite sprite = SpriteCache.Instance.spriteFrameByName(frameName, spriteInfo.fileName);
                SpriteRenderer spriteRenderer = childSprite.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = sprite;
            }

        }
        return ret;
    }

    public bool loadAnimation(string buildingName_anim, string buildingAnim, SpriteInfo spInfo)
    {
        // Fixed playback: 1/30 s per frame, a 60-frame count and a start frame of -1 are passed
        // for every clip.
        float delay = 1.0f / 30.0f;
        short frameCount = 60;
        short startFrame = -1;
        try
        {

            if (this.animSys.loadAnimation(buildingName_anim, buildingAnim, spInfo, delay, frameCount, startFrame))
            {

            }
        }
        catch (UnityException e)
        {
            Debug.LogError(e);

        }
        return true;
    }

	/// <summary>
	/// Each timer case notifies listeners with the record's current value and clears its slot, so
	/// later re-arming or finalize does not delete an already delivered telegram. Dead removes the
	/// node from the graph. Unlisted messages are ignored, and true is returned either way.
	/// </summary>
	public override bool handleMessage(Telegram msg)
	{
		switch (msg.msg) {
			case MessageType.Msg_BMNodeShieldFinish: 
				if (OnShieldTimeChanged != null)
					OnShieldTimeChanged(bigMapNodeInfo.shieldCompleteTime);
				telegramHandler[(byte)TeleGramIndx.ShieldCt] = null;
				break;
			case MessageType.Msg_BMNodeFireFinish: 
				if (OnFireTimeChanged != null) 
					OnFireTimeChanged(bigMapNodeInfo.fireCompleteTime);
				telegramHandler[(byte)TeleGramIndx.FireCt] = null;
				break;
			case MessageType.Msg_BMNodeDeadFinish: 
				Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(getNodeID(), true);
				telegramHandler[(byte)TeleGramIndx.DeadCt] = null;
				break;
			case MessageType.Msg_BMNodeOnlineFinish: 
				if (OnNodeOnlineChanged != null)
					OnNodeOnlineChanged(bigMapNodeInfo.online);
				telegramHandler[(byte)TeleGramIndx.OnlineCt] = null;
				break;
			case MessageType.Msg_BMNodeUnderAttackFinish:
				if (OnUnderAttackTimeChanged != null)
					OnUnderAttackTimeChanged(bigMapNodeInfo.underAttack);
				telegramHandler[(byte)TeleGramIndx.UnderAttack] = null; 
				break;
			case MessageType.Msg_NextQuestAvaliable:
				setNotDoingAQuest();
				telegramHandler[(byte)TeleGramIndx.QuestAvaliable] = null;
				break;
		}
		return true;
	}

	/// <summary>
	/// Compares the old record with the new one, re-arms timers and raises events with the new
	/// values only for fields that differ. The record is replaced last, so every comparison sees
	/// the old values.
	/// </summary>
	public void updateNode(BigMapNodeInfo newNodeInfo)
	{
		if (!bigMapNodeInfo.playerName.Equals(newNodeInfo.playerName))
			if (OnNodeNameChanged != null) OnNodeNameChanged(newNodeInfo.playerName);
		if (bigMapNodeInfo.model.Level != newNodeInfo.model.Level)
			if (OnNodeLevelChanged != null) OnNodeLevelChanged(newNodeInfo.model.Level);

		if (bigMapNodeInfo.shieldCompleteTime != newNodeInfo.shieldCompleteTime) {
			setupTimerFor(TeleGramIndx.ShieldCt, newNodeInfo.shieldCompleteTime, MessageType.Msg_BMNodeShieldFinish);
			if (OnShieldTimeChanged != null) OnShieldTimeChanged(newNodeInfo.shieldCompleteTime); 
		}
		if (bigMapNodeInfo.deadCompleteTime != newNodeInfo.deadCompleteTime) {
			setupTimerFor(TeleGramIndx.DeadCt, newNodeInfo.deadCompleteTime, MessageType.Msg_BMNodeDeadFinish);
			if (OnDeadTimeChanged != null) OnDeadTimeChanged (newNodeInfo.deadCompleteTime);
		}
		if (bigMapNodeInfo.fireCompleteTime != newNodeInfo.fireCompleteTime) {
			setupTimerFor(TeleGramIndx.FireCt, newNodeInfo.fireCompleteTime, MessageType.Msg_BMNodeFireFinish);
			if (OnFireTimeChanged != null) OnFireTimeChanged(newNodeInfo.fireCompleteTime);
		}
		if (bigMapNodeInfo.online != newNodeInfo.online) {
			setupTimerFor(TeleGramIndx.OnlineCt, newNodeInfo.online, MessageType.Msg_BMNodeOnlineFinish);
			if (OnNodeOnlineChanged != null) OnNodeOnlineChanged(newNodeInfo.online);
		}

		if (bigMapNodeInfo.underAttack != newNodeInfo.underAttack) {
			setupTimerFor(TeleGramIndx.UnderAttack, newNodeInfo.underAttack, MessageType.Msg_BMNodeUnderAttackFinish);
            Debug.Log("Under ATTACK: " + newNodeInfo.underAttack);
            if (OnUnderAttackTimeChanged != null) 
				OnUnderAttackTimeChanged(newNodeInfo.underAttack);
		}
		if (bigMapNodeInfo.capturedId != newNodeInfo.capturedId)
			if (OnNodeCapturedChanged != null) OnNodeCapturedChanged(newNodeInfo.capturedId);
		bigMapNodeInfo = newNodeInfo;
	}

	/// <summary>
	/// Cancels any pending telegram in the slot, then schedules a new one only if the completion
	/// time is still ahead. For example, a time 10 s away gives a delay of 10, and the node
	/// messages itself after 10 s; a past time leaves the slot null. Sender and receiver are both
	/// this entity's ID.
	/// </summary>
	private void setupTimerFor(TeleGramIndx indx, double ct, MessageType msgType)
	{
		if (telegramHandler == null)
			return;
		if (telegramHandler[(byte)indx] != null) {
			Singleton<MessageDispatcher>.Instance.DeleteMsg(telegramHandler[(byte)indx]);
			telegramHandler[(byte)indx] = null;
		}
		double delay = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(ct);
		if (delay > 0)
			telegramHandler[(byte)indx] = Singleton<MessageDispatcher>.Instance.DispatchMsg(delay, getID(), getID(), msgType, 0, false); 
	}

	/// <summary>
	/// Forwards a remaining-time value to OnNodeTimeChanged listeners, if any.
	/// </summary>
	private void onTimeChanged(double remaining)
	{
		if (OnNodeTimeChanged != null)
			OnNodeTimeChanged(remaining);
	}
}
