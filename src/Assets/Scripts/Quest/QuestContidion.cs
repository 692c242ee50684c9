/*
 * Tracks progress of one quest condition. It holds an action bit mask parsed from text, an
 * optional action-data filter, a current value and the value needed to finish. QuestSys calls
 * trigger to test incoming actions, setValue to record progress, hasProgressed and
 * setHasProgressed to read and reset the change flag, and isComplete to test for the finishing
 * value.
 */
using System;
using UnityEngine;


public class QuestContidion{

    /// <summary>
    /// Values are bit flags; the combined members OR single flags together, so one condition can
    /// match any of several actions.
    /// </summary>
    public enum ActionsE {
            none= 0,
            scout= 1 << 1,
            reach_level= 1 << 2,
            steal_gold= 1 << 3,
            steal_food = 1 << 4,
            steal_gold_food = steal_gold| steal_food,
            win_stars = 1 << 6,
			win_battle = 1 << 7,
            deploy_troop = 1 << 8,
            reach_housing_deployed = 1 << 9,
            reach_mana_deployed = 1 << 10,
            deploy_spell = 1 << 11,
            win_rank = 1 << 12,
            destroy_building = 1 << 13,
            kill_troop = 1 << 14,

            shared_unit_spawn = deploy_troop | reach_housing_deployed,
        
            shared_spell_spawn = reach_mana_deployed | deploy_spell
    };

    int condition;
    string actionData;

    bool progressChanged;

    int value;
    int completeValue;

    bool actionDataEmpty;
    

    public QuestContidion(int completeValue,string conditionStr,string actionData)
    {
        condition = contidionStr2Enum(conditionStr);

        this.actionData = actionData;

        this.completeValue = completeValue;

        this.actionDataEmpty = string.IsNullOrEmpty(actionData);

    }

    /// <summary>
    /// Returns true when every bit of maskCondition is set in this condition and the data filter
    /// matches. Example: condition steal_gold_food (24) with mask steal_gold (8) gives 24 &amp; 8 =
    /// 8, a match; condition steal_gold with mask steal_gold_food gives 8, not 24, so no match. An
    /// empty actionData matches any other data.
    /// </summary>
    public bool trigger(int maskCondition,string actionDataOther)
    {
        return ((condition & maskCondition) == maskCondition) && 
            (actionDataEmpty || (actionData.Equals(actionDataOther)));
    }

    public void setValue(int v)
    {
        // The flag is set only when the value actually changes, so setting the same value again
        // clears it.
        progressChanged = value != v;
        this.value = v;
    }

    public int getValue()
    {
        return value;
    }

    public bool hasProgressed()
    {
        return progressChanged;
    }

    public void setHasProgressed(bool hasP)
    {
        progressChanged = hasP;
    }

    public bool isComplete()
    {
        // Only the listed values are supported: the single actions plus steal_gold_food. none,
        // shared_unit_spawn, shared_spell_spawn or any other value throws.
        switch ((ActionsE)condition)
        {
            case ActionsE.scout:
            case ActionsE.win_stars:
            case ActionsE.reach_level:
            case ActionsE.steal_gold:
            case ActionsE.steal_food:
            case ActionsE.steal_gold_food:
            case ActionsE.win_battle:
            case ActionsE.deploy_troop:
            case ActionsE.reach_housing_deployed:
            case ActionsE.reach_mana_deployed:
            case ActionsE.deploy_spell:
            case ActionsE.win_rank:
            case ActionsE.destroy_building:
            case ActionsE.kill_troop:
                return value >= completeValue;
            default:
                throw new UnityException("Condition not specified");
        }
    }

    public ActionsE getCondition()
    {
        return (ActionsE) condition;
    }

    public string getActionData()
    {
        return actionData;
    }

    public static int contidionStr2Enum(string contidionStr)
    {
        // none is passed as the fallback value; a condition holding none later makes isComplete
        // throw.
        return (int) ParseUtils.parseEnum< ActionsE >(contidionStr,ActionsE.none);
    }

    public int getCompleteValue()
    {
        return completeValue;
    }
}
