/*
 * Wraps one quest model with a single condition built from its action count, action and action
 * data. It also holds two flags: unlocked, which QuestSys sets once the quest completes so it is
 * not checked again, and rewardClaimed.
 */
using UnityEngine;

public class Quest
{

    QuestModel questModel;

    QuestContidion[] contidion;

    bool unlocked;

    bool rewardClaimed;

    public Quest(QuestModel questModel)
    {
        this.questModel = questModel;

        // The array always holds exactly one condition, so callers that loop over conditions see a
        // single entry.
        contidion = new QuestContidion[] { new QuestContidion(questModel.ActionCount, questModel.Action, questModel.ActionData) };

        this.unlocked = false;

    }

    public override string ToString()
    {

        return "[Quest " + questModel.Name + "]";
    }

    public void setUnlocked(bool v)
    {
        unlocked = v;
    }

    public bool isUnlocked()
    {
        return unlocked;
    }

    public QuestContidion[] getConditions()
    {
        return contidion;
    }

    public string getName()
    {
        return questModel.Name;
    }

    public QuestModel getQuestModel()
    {
        return questModel;
    }

    public bool isRewardClaimed()
    {
        return rewardClaimed;
    }

    public void setRewardClaimed(bool reclaimed)
    {
        rewardClaimed = reclaimed;
    }

    public bool hasActionData()
    {
        return !string.IsNullOrEmpty(questModel.ActionData);
    }

}
