/*
 * Drives the quest-giver button's three looks. The first is the normal "Quest" label when a new
 * quest can be taken. The second is a gray "taken" look while a quest is in progress or waiting to
 * be claimed. The third is a gray countdown while the next quest is not yet available. checkIfShow
 * makes the choice and runs on scene load and after a quest is claimed or cancelled. The countdown
 * repeats updateText every second and calls checkIfShow again when it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class GUIQuestButton:GUISceneActivation
{
    Image[] _images;
    TextMeshProUGUI _text;
    TextMeshProUGUI _textTaken;
    Image _imagesGems;
    /// <summary>
    /// Holds the time the next quest becomes available; updateText reads it each second.
    /// </summary>
    public int _timeFinish;
	bool _waitingNextQuest;

    protected override void Awake() 
    {
        base.Awake();
        _images = GetComponentsInChildren<Image>();
        _imagesGems = transform.Find("gems").GetComponent<Image>();
        _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _textTaken = transform.Find("TextTaken").GetComponent<TextMeshProUGUI>();
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded;
    }
	
	protected override void sceneLoaded ()
	{
		checkIfShow();
    }

    public void checkIfShow(bool ignoreIsDoing = false)
    {
        if (showInCurrentScene() == true)
        {
            QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();

            // Show the aval_qst button
            if( ignoreIsDoing == true || !(questSys.isDoingAQuest()|| questSys.isThereAnyQuestToClaim()) )
            {
            	if( questSys.isWaitingForNextQuestAvaliable())
                {
            		loadQuestData();
                }
                else 
                {
                	// Nothing in progress and no wait pending, so the full-colour "Quest" label is
                	// shown.
                	show(false, true);
                }
            }
            //Show the aval_qst_gray button
            else {
            	show(true, false) ;
            }
        }
        else {
        	hide();
        }
    }
    
    void onPlayerWasLoaded(Player p, bool isMainP)
    {
        if(isMainP == true)
		{
			QuestSys questSys = p.getQuestSys();
			questSys.OnQuestClaimed += onQuestClaimed;
			questSys.OnQuestCompleted += onQuestComplete;
            questSys.OnQuestCancel += onQuestCancel;
		}
    }
    
	bool onQuestComplete(Quest q) 
	{
	   // Completion leaves the button unchanged.
	   return false;
    }
    
    bool onQuestClaimed(Quest q)
	{
        checkIfShow(true);
        return false;
	}

    bool onQuestCancel(Quest q)
    {
        checkIfShow(true);
        return false;
    }
	

	void loadQuestData()
	{
		QuestSys qSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
        _timeFinish = qSys.getQuestGuyHistory().nextQuestAvaliable;
		double restSec = GlobalTimePlanner.Instance.remainingTimeSec(_timeFinish);
		
		if(restSec > 0)
        {
			// show cancels all invokes, so it must run before the repeating timer is started.
			show(true, true);
			_waitingNextQuest = true;
			// updateText starts at once and repeats every second until the time runs out or show
			// or hide cancels it.
			InvokeRepeating("updateText",0,1);
        }
        else
        {
			CancelInvoke();
			// The wait is already over, so the choice is made again without the bypass.
			checkIfShow(false);
        }
		
	}
	
	void updateText()
	{	
		double restSec = GlobalTimePlanner.Instance.remainingTimeSec(_timeFinish);
		// At or past the finish time the countdown stops and the look is chosen again.
		if(restSec <= 0)
		{
			CancelInvoke();
			checkIfShow(false);
			
		}
		else {
			_text.text = TimeUtils.getTimeString(restSec, false, 2);
		}
	}
	
	void show(bool trasparent = false,bool normal = true)
	{
		setTransparent(trasparent);
		CancelInvoke();
		gameObject.SetActive(true);
		_imagesGems.gameObject.SetActive(normal);
		if(normal)
        {
			_text.gameObject.SetActive(true);
			_textTaken.gameObject.SetActive(false);
			// A transparent normal look keeps whatever countdown text is there instead of the
			// "Quest" label.
			if(trasparent == false)
				_text.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_QUEST);
		}
		else {
			_text.gameObject.SetActive(false);
			_textTaken.gameObject.SetActive(true);
		}
	}
	
	void hide()
	{
		CancelInvoke();
		gameObject.SetActive(false);
	}
	
	public void setTransparent(bool trasparent)
	{

		// Every Image found under the button in Awake turns half-transparent gray, or back to
		// white.
		for(int i = _images.Length-1 ; i >= 0 ;i--)
		{
			if(trasparent)
			{
				var c =_images[i].color;
				c = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				_images[i].color = c;
			}
			else
				_images[i].color = Color.white;		
		}
	}
	
	public void clickInButton()
	{
		Singleton<GUIManager>.Instance.clickInQuestButton();
		
	}

    protected override void OnDestroy()
    {
        // The base cleanup runs first, then the quest-event handlers are removed if DataPersistent
        // still exists.
        base.OnDestroy();
        DataPersistent dp = Singleton<DataPersistent>.Instance;
        if (dp != null)
        {
            QuestSys questSys = dp.getMainPlayer().getQuestSys();
            questSys.OnQuestClaimed -= onQuestClaimed;
            questSys.OnQuestCompleted -= onQuestComplete;
            questSys.OnQuestCancel -= onQuestCancel;
            dp.OnPlayerWasLoaded -= onPlayerWasLoaded;
        }
    }


}
