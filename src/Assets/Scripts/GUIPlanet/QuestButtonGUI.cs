/*
 * Shows one quest offer as a button in the quest-giver window. Awake collects the child widgets
 * and hides everything. init then shows the button, binds it to a QuestGraphNode and listens to
 * that node's selection and state events. A click goes to QuestGuy.selectNode, which changes node
 * selection. The node's event then comes back here to toggle the highlight image, so the button
 * never sets its own highlight directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GarnoVik.Game;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class QuestButtonGUI : MonoBehaviour 
{

    private Button               button;
    private Image                bgImage;
    private Image                selImage;
    private Image                iconImage;
    protected TextMeshProUGUI     taskText;
    protected TextMeshProUGUI     rewardText;
    protected TextMeshProUGUI     statusText;

    protected QuestGuy            questGuy;

    private QuestGraphNode       questGraphNode;
	private bool                 _selected;
    /// <summary>
    /// Child lookups run once here, and the button stays hidden until init is called.
    /// </summary>
    void Awake()
	{

		Transform trans = this.transform;
		button      = trans.Search<Button>     ("Content");
		bgImage     = trans.Search<Image>      ("Bg");
        selImage    = trans.Search<Image>      ("Content");
		iconImage	= trans.Search<Image>      ("IconImage");
		rewardText	= trans.Search<TextMeshProUGUI>     ("RewardText");
		taskText	= trans.Search<TextMeshProUGUI>     ("TaskText");
		statusText	= trans.Search<TextMeshProUGUI>     ("StatustText");
		reset ();
	}
	
	public void reset(){
		SwapVisibilityHelper.setVisibleRecursive (this.transform, false);
    }
	
	public void init(QuestGraphNode questGraphNode, QuestGuy questGuy){
        this.questGuy = questGuy;
		SwapVisibilityHelper.setVisibleRecursive (this.transform, true);
		
		
		this.questGraphNode = questGraphNode;

        this.questGraphNode.OnSelectionChanged += onSelectedChangedHandler;
		questGraphNode.OnStateChanged += onStateChangedHandler;

		// The node's events only report later changes, so its current selection and state are
		// applied by hand once here.
		onSelectedChangedHandler (questGraphNode.isSelected ());
		onStateChangedHandler (questGraphNode.getState ());

		iniIconImage (questGraphNode);
		initText (questGraphNode);
	}

	/// <summary>
	/// The background is gray while the node is in the Doing state and white otherwise.
	/// </summary>
	void initBgImage(QuestGraphNode questGraphNode)
	{
		if (questGraphNode.isDoing ()) {
			bgImage.color = Color.gray;
		} else {
			bgImage.color = Color.white;
		}
	}
		
	void iniIconImage(QuestGraphNode questGraphNode){
		iconImage.sprite =  SpriteCache.Instance.getGUISprite (questGraphNode.getQuest ().getQuestModel ().IconExportName);
	}

	void initText(QuestGraphNode questGraphNode)
	{
		Quest q = questGraphNode.getQuest ();
		QuestModel questModel = q.getQuestModel ();
		string subject = questModel.getSubject ();
		string targetNode = questModel.getTargetNode ();
		taskText.text = TextModel.findByNameAndReplaceLbs (questModel.TaskTID.ToString (),
										new KeyValuePair<string, string> ("<subject>", subject),
										new KeyValuePair<string, string> ("<node>", targetNode)
		);

		// Progress is the first condition's value over the required count, e.g. 2 and 5 give
		// "2/5"; the quest must have at least one condition.
		statusText.text = q.getConditions()[0].getValue() + "/" + questModel.ActionCount;
		int rank = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getRank();
		// The reward depends on both the player's rank and the quest's reward class.
		rewardText.text = QuestRewardClassModel.getReward(rank, questModel.RewardClass).ToString();
	}

	public void onClick(){
		questGuy.selectNode (questGraphNode.getIndex ());
	}

	public void onSelectedChangedHandler(bool sel){
		selImage.enabled = sel;
		_selected = sel;
	}

	public void onStateChangedHandler(QuestGraphNode.State state){
		initBgImage (questGraphNode);
	}


	/// <summary>
	/// Detaches from the node, which QuestGuy holds, so the node's events stop calling into this
	/// destroyed button; this is skipped if init was never called.
	/// </summary>
	void OnDestroy()
	{
		if (	questGraphNode != null) {
			questGraphNode.OnSelectionChanged -= onSelectedChangedHandler;
			questGraphNode.OnStateChanged -= onStateChangedHandler;
		}
    }

	public QuestGraphNode getQuestGraphNode(){
		return questGraphNode;
	}

	public bool isSelected()
	{
		return _selected;
	}
}
