/*
 * Builds and animates a quest-offer window: once the QuestGuy in the scene reports that chapter
 * info is loaded, it spawns one button per quest round from a prefab, fills the buttons with the
 * current quest offers, and slides and fades the scroll panel in. Each offer node's selection
 * change triggers a check that shows the accept button, or instead a notice when a selected quest
 * is already in progress. Accepting is passed back to the QuestGuy. Everything depends on Awake
 * finding the named child objects and the QuestGuy before the load event fires.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Cocos2D;

public class GUIChapterInfo : MonoBehaviour
{

	private Transform windowBottomRight;
	private Transform windowTopLeft;
	protected TextMeshProUGUI titleText;
	protected Button nextChapterButton;


	protected IList<QuestButtonGUI> buttons;
	public GameObject btnRef;

	private QuestGuy questGuy;

    private GameObject _acceptButton;
    private GameObject _alreadySelectedText;

    private float _delayAppear = 0.3f;
    private float _timeAppear = 0.5f;

    void Awake()
	{
		Transform trans = this.transform;
		titleText = trans.Search<TextMeshProUGUI> ("TitleText");
		nextChapterButton = trans.Search<Button> ("NextChapterButton");

		Transform windowBottomLeft, windowTopLeft;

		
		windowBottomLeft = 	trans.Search ("BottomLeft");
		windowTopLeft = trans.Search ("TopRight");


		// Buttons are not built here; creation waits for QuestGuy's chapter-info event, so an
		// object with this name must exist when the window wakes.
		questGuy = GameObject.Find ("QuestGuyScene").GetComponent<QuestGuy> ();
		questGuy.OnChapterInfoLoaded += onChapterInfoLoadedHandler;

        // Both the accept button and the already-selected notice start hidden and only appear
        // through OnSelectSomething.
        _acceptButton = transform.Find("BackgroundWin/Scroll/AcceptButton").gameObject;
        _acceptButton.SetActive(false);

        _alreadySelectedText = transform.Find("BackgroundWin/Scroll/AlreadySelectedText").gameObject;
        _alreadySelectedText.SetActive(false);
    }

	void createButtons()
	{
		QuestSys questSys = Singleton<DataPersistent> .Instance.getMainPlayer ().getQuestSys ();
		QuestGuyHistory questGuyHistory = questSys.getQuestGuyHistory ();

		// One button is made per quest round, and button i is placed at anchor i; three anchors
		// exist.
		int cnt = questGuyHistory.questRound.Length;
		buttons = new List<QuestButtonGUI> (cnt);
		Vector3[] pos = new Vector3[3];
		pos[0] = transform.Find("BackgroundWin/Scroll/Positions/Pos01").position;
		pos[1] = transform.Find("BackgroundWin/Scroll/Positions/Pos02").position;
		pos[2] = transform.Find("BackgroundWin/Scroll/Positions/Pos03").position;

        Transform buttonParent = transform.Find("BackgroundWin/Scroll/Buttons");

        Vector3 fromPosition = new Vector3(0, 50, 0);
        float delayAppearStep = 0.5f;
        float timeAppearStep = 0.5f;
        CCFiniteTimeAction delay = new CCDelayTime(delayAppearStep);

        for (int i = 0; i < cnt; i++) {
			GameObject go = GameObject.Instantiate (btnRef);
			go.transform.SetParent (buttonParent);
			// Scale is reset after reparenting so the prefab keeps its size under the scroll's
			// transform, and world position is then taken from the anchor.
			go.transform.localScale = Vector3.one;
			go.transform.position = pos [i];
			buttons.Add (go.GetComponent<QuestButtonGUI> ());
        }
	}

	void onChapterInfoLoadedHandler()
	{
        createButtons ();
		refreshFields ();

        Vector3 fromPosition = new Vector3(0, 50, 0);
        CCFiniteTimeAction delay = new CCDelayTime(_delayAppear);

        // Button Appears animation.
        Transform betsTransform = this.transform.Find("BackgroundWin/Scroll");
        CanvasGroup bets = betsTransform.GetComponent<CanvasGroup>();
        // The panel is shifted down 50 units, then moved back up by the same offset over 0.5 s
        // after a 0.3 s delay, so it ends where it started while alpha fades from 0 to 1 in
        // parallel.
        betsTransform.position = betsTransform.position - fromPosition;

        CCFiniteTimeAction moveAction = new CCMoveBy(_timeAppear, fromPosition);
        CCFiniteTimeAction seq = new CCSequence(delay, moveAction);
        CCActionManager.Instance.AddAction(seq, betsTransform.transform, false);

        CCActionFadeInCanvasGroup fadeAction = new CCActionFadeInCanvasGroup(_timeAppear, 0, 1);
        seq = new CCSequence(delay, fadeAction);
        CCActionManager.Instance.AddAction(seq, bets, false);
        // Alpha is zeroed so the panel stays invisible during the delay before the fade begins.
        bets.alpha = 0;
    }

    /// <summary>
    /// Virtual so subclasses can refresh extra fields; the base version only refreshes the buttons.
    /// </summary>
    protected virtual void refreshFields()
	{
        refreshButtons();
    }
	
	void refreshButtons(){
		QuestGraphNode[] btnInfoArr = questGuy.getQuestOffers ();
		Transform leftTrans = Extensions.Search (transform, "BottomLeft");
		Transform rightTrans = Extensions.Search (transform, "TopRight");
		// All buttons are reset first and then the first N are initialised for N offers, so any
		// extra buttons stay in their reset state.
		resetBtns ();
		initButtons (btnInfoArr);
	}


	void resetBtns(){
		for (int i = 0; i < buttons.Count; i++) {
			buttons [i].reset ();
		}
	}

	void initButtons(QuestGraphNode[] btnInfoArr){
		for (int i = 0; i < btnInfoArr.Length; i++) {
			QuestButtonGUI btn = buttons [i];
			btn.init (btnInfoArr [i], questGuy);
            // Each offer node reports its selection changes to the shared check below.
            btnInfoArr[i].OnSelectionChanged += OnSelectSomething;

        }
    }

    /// <summary>
    /// Re-evaluates all buttons on every selection change: if any selected button's node is in
    /// progress, accept is hidden and the notice shown; otherwise accept stays visible and a notice
    /// left from an earlier check is hidden. For example, selecting an in-progress quest shows only
    /// the notice, and switching to a fresh quest restores the accept button.
    /// </summary>
    private void OnSelectSomething(bool selected)
    {
        _acceptButton.SetActive(true);

        for (int j = 0; j < buttons.Count; j++)
        {
            if (buttons[j].isSelected())
            {
                if (buttons[j].getQuestGraphNode().isDoing())
                {
                    _acceptButton.SetActive(false);
                    _alreadySelectedText.SetActive(true);
                }
            }
        }

        if (_acceptButton.activeSelf && _alreadySelectedText.activeSelf)
            _alreadySelectedText.SetActive(false);
    }
	public void acceptQuest()
	{
		questGuy.acceptTheQuest ();
    }
}
