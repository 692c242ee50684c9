/*
 * Shows the main player's current quest in a dialog with its task text, progress counter and
 * reward, plus a claim button when a quest can be claimed and a cancel button otherwise. Awake
 * finds the text and button children by path and registers the dialog with the GUI manager. Each
 * call to show refreshes the contents. Claiming goes straight to the quest system. Cancelling
 * first opens a confirmation dialog, and only its accept callback cancels the quest and hides this
 * dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class GUIQuestInfoVillageScene : GUIElement
{
    private TextMeshProUGUI _headerText;
    private TextMeshProUGUI _taskText;
    private TextMeshProUGUI _counterText;
    private TextMeshProUGUI _rewardText;
    private Transform _claimButton;
    private Transform _cancelButton;

    protected override void Awake()
    {
        base.Awake();
        _headerText = transform.Find("Dialog/Header/Text").GetComponent<TextMeshProUGUI>();
        _taskText = transform.Search<TextMeshProUGUI>("TaskText");
        _counterText = transform.Search<TextMeshProUGUI>("CounterText");
        _rewardText = transform.Search<TextMeshProUGUI>("RewardText");
        _claimButton = transform.Find("Dialog/Footer/ClaimQuestButton");
        _cancelButton = transform.Find("Dialog/Footer/CancelQuestButton");
        // Registers the dialog with the GUI manager so it can be opened from there; the lookups
        // above run first.
        _GUIManager.setQuestInfoDialog(this);
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        // Refreshed on every show, so the contents match the quest state at the moment the dialog
        // opens rather than at Awake.
        updateData();
    }

    void updateData()
    {
        Player mainP = Singleton<DataPersistent>.Instance.getMainPlayer();
        Quest curQuest = mainP.getQuestSys().getCurQuest();
        QuestModel questModel = curQuest.getQuestModel();
        bool complete = mainP.getQuestSys().isThereAnyQuestToClaim();
        // The two buttons exclude each other: with any quest to claim only claim shows, otherwise
        // only cancel.
        _claimButton.gameObject.SetActive(complete);
        _cancelButton.gameObject.SetActive(!complete);

        _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_QUEST_INFO_DIALOG_HEADER);
        _taskText.text = TextModel.findByNameAndReplaceLbs(questModel.TaskTID.ToString(),
            new KeyValuePair<string, string>("<subject>", questModel.getSubject()),
            new KeyValuePair<string, string>("<node>", questModel.getTargetNode()));
        // Progress reads only the first condition, so a value of 3 with ActionCount 5 shows "3/5".
        _counterText.text = curQuest.getConditions()[0].getValue() + "/" + questModel.ActionCount;
        // The reward depends on both the player's rank and the quest's reward class.
        _rewardText.text = QuestRewardClassModel.getReward(mainP.getPlayerInfo().getRank(), questModel.RewardClass).ToString();
    }

    public void clickInClaimQuest()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys().claimQuestReward();
        hide();
    }

    public void clickInCancelQuest()
    {
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.oneButton = false;
        info.headerText = TID.TID_QUEST_CANCEL_QUEST_CONFIRM_HEADER;
        info.mainText = TID.TID_QUEST_CANCEL_QUEST_CONFIRM;
        // The quest is cancelled only if the player accepts the confirmation; declining leaves
        // this dialog open.
        info.acceptMethod = acceptCancelQuest;
        _GUIManager.showConfirmationDialog(info);
    }

    private void acceptCancelQuest()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys().cancelCurQuest();
        hide();
    }
}
