/*
 * Shows the main player's current quest as a quest-log button, with its task text and a progress
 * counter, in one of two variants: the completed-quest button or the in-progress button. Awake
 * subscribes to scene-load events, and once the main player loads, to its QuestSys events. Most of
 * these rerun setupButton, which checks visibility and rewrites the labels. Claiming or cancelling
 * a quest, or loading the quest-guy scene, hides the button. setAnimateWhenShow arms a one-shot
 * drop-and-fade animation for the next map scene load, and OnDestroy removes the subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using Cocos2D;
using TMPro;


public class GUIQuestLogButton: GUISceneActivation
{
    /// <summary>
    /// Public flag that nothing in this class reads.
    /// </summary>
    public bool _isCompleteQuest= false;

    bool isQuestLogCompletedBtn = false;

    bool animateWhenShow =  false;

    protected override void Awake()
    {
        SceneManager.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoadedHandler;
        SceneManager.Instance.OnMapSceneWasLoaded += onMapSceneWasLoaded;
        SceneManager.Instance.OnQuestGuySceneWasLoaded += onQuestGuySceneWasLoadedHandler;
        // The variant comes from the GameObject's name, so renaming the object in the scene
        // switches which quest state the button reports.
        isQuestLogCompletedBtn = name.Contains("Completed");
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded;
    }

    bool onQuestClaimed(Quest q)
    {
        transform.setVisibleRecursive(false);
        return false;
    }

    bool onQuestCancel(Quest q)
    {
        transform.setVisibleRecursive(false);
        return false;
    }


    void onPlayerWasLoaded(Player p, bool isMainP)
    {
        // Only the main player's quest system drives this button, and its events are hooked only
        // after that player has loaded.
        if (isMainP == true)
        {
            QuestSys questSys = p.getQuestSys();
            questSys.OnQuestClaimed += onQuestClaimed;
            questSys.OnQuestCancel += onQuestCancel;
            questSys.OnQuestProgressChanged += refreshHandler;
            questSys.OnQuestCompleted += refreshHandler;
        }
    }

    bool refreshHandler(Quest quest)
    {
        setupButton();
        return true;
    }

    void onBattleMapSceneWasLoadedHandler()
    {
        // The player battle with a npc on his own base
        if(SceneManager.Instance.isVillage())
            setupButton();
    }

    void checkVisibility()
    {
        bool visible = false;
        // Outside the big map and the village, the button is always hidden, whatever the quest
        // state.
        if (SceneManager.Instance.isBigMapScene() == true || SceneManager.Instance.isVillage())
        {
            QuestSys qs = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
            bool anyQClaim = qs.isDoingAQuest();
            bool anyQComplete = qs.isThereAnyQuestToClaim();

            // The completed variant shows while a quest waits to be claimed, and the other variant
            // shows while isDoingAQuest is true. Both can show at once.
            visible = (isQuestLogCompletedBtn && anyQComplete) || (!isQuestLogCompletedBtn && anyQClaim);
        }

        transform.setVisibleRecursive(visible);
    }

    void onMapSceneWasLoaded()
    {
        setupButton();
        // The flag is cleared before playing, so one setAnimateWhenShow(true) call yields one
        // animation.
        if (animateWhenShow == true)
        {
            animateWhenShow = false;
            playAnim();
        }
    }

    void onQuestGuySceneWasLoadedHandler()
    {
        transform.setVisibleRecursive(false);
    }

    void setupButton()
    {
        checkVisibility();
        Player mainP = Singleton<DataPersistent>.Instance.getMainPlayer();
        QuestSys questSys = mainP.getQuestSys();
        bool anyQClaim = questSys.isDoingAQuest();
        bool anyQComplete = questSys.isThereAnyQuestToClaim();
        if ((anyQClaim) || (anyQComplete))
        {
            // Labels are rewritten only for the matching variant. For example, if a quest is in
            // progress and nothing is claimable, only the non-completed button gets new text.
            if ((!anyQComplete && !isQuestLogCompletedBtn) ||
                (anyQComplete && isQuestLogCompletedBtn))
            {

                Quest curQuest = mainP.getQuestSys().getCurQuest();
                QuestModel questModel = curQuest.getQuestModel();
                // Only the first condition feeds the counter. For example, a value of 3 with an
                // ActionCount of 5 gives "3/5".
                int currentValue = curQuest.getConditions()[0].getValue();
                int actionToBeDone = curQuest.getQuestModel().ActionCount;
                string counter = currentValue + "/" + actionToBeDone;
                string subject = questModel.getSubject();
                string targetNode = questModel.getTargetNode();
                    // Looks up the text by TaskTID and replaces its "<subject>" and "<node>"
                    // placeholders with the model's subject and target node.
                    string taskInfoText = TextModel.findByNameAndReplaceLbs(questModel.TaskTID.ToString(),
                        new KeyValuePair<string, string>("<subject>", subject),
                        new KeyValuePair<string, string>("<node>", targetNode));

                transform.Search<TextMeshProUGUI>("TaskInfoText").text = taskInfoText;
                transform.Search<TextMeshProUGUI>("TaskInfoCounterText").text = counter;
            }
        }

    }

    protected override void OnDestroy()
    {
        if(Singleton<SceneManager>.Instance != null)
        {
           Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
           Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
           Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= onQuestGuySceneWasLoadedHandler;
        }
        // Each singleton is checked for null before its events are unsubscribed.
        if(Singleton<DataPersistent>.Instance != null)
        {
            QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
            questSys.OnQuestProgressChanged -= refreshHandler;
            questSys.OnQuestCompleted -= refreshHandler;
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerWasLoaded;
            questSys.OnQuestClaimed -= onQuestClaimed;
            questSys.OnQuestCancel -= onQuestCancel;
        }
    }



    public void setAnimateWhenShow( bool animate )
    {
        this.animateWhenShow = animate;
    }

    protected void playAnim()
    {
        
        // The button starts 40 units above its resting position.
        float hightFromSetDone = 40 ;
        Vector2 originalPos = transform.getPosition();
        Vector2 startPosition = new Vector2(0, hightFromSetDone) + originalPos;
        transform.setPosition(startPosition);
        CanvasGroup cg = GetComponent<CanvasGroup>();
        // The canvas group first runs a zero-duration fade-out, waits 0.7 seconds, then fades in
        // over 0.2 seconds.
        CCActionManager.Instance.AddAction(new CCSequence(new CCFiniteTimeAction[] { new CCActionFadeOutCanvasGroup(0f, 1f, 0f),
        new CCDelayTime(0.7f),
        new CCActionFadeInCanvasGroup(0.2f,0f,1f) }), cg, false);
        // The move uses the same 0.7-second delay, so the button slides back to originalPos in the
        // same 0.2 seconds it fades in.
        CCActionManager.Instance.AddAction(new CCSequence(new CCDelayTime(0.7f), new CCMoveTo(0.2f, originalPos)), transform,false);
    }
}
