/*
 * Checks client-side preconditions before big-map attack and scout moves, base moves, entering a
 * battle or scout, and spawning units or spells in battle. Each check method starts valid, runs
 * its tests in a fixed order and keeps the first failure's localized text. It shows that text in
 * red through the GUI manager and returns whether the action may proceed. Only unit spawning keeps
 * static state: the last message TID and when it was shown, so repeated taps on a bad cell don't
 * flood the screen. Player, quest, time and map data come from global singletons, so calls assume
 * a loaded main player.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionConstraints
{
    /// <summary>
    /// Minimum seconds before the same spawn failure message may be shown again.
    /// </summary>
    public static float _msgFrequency = 1.0f;
    /// <summary>
    /// Real time, from Time.realtimeSinceStartup, when the last spawn failure message was shown.
    /// </summary>
    public static float _timestamp = 0.0f;

    /// <summary>
    /// TID of the last spawn failure message that was shown. It changes only when a message is
    /// shown, not on every failure.
    /// </summary>
    public static TID _lastTIDMsg;
    /// <summary>
    /// TID of the spawn failure found by the most recent check.
    /// </summary>
    public static TID _currentTIDMsg;

    public ActionConstraints() { }

    /// <summary>
    /// Every later test checks valid first, so the first failing rule decides the message and the
    /// rest are skipped.
    /// </summary>
    public bool checkSendAttackMoveConstraints(BigMapNodeInfo nodeInfo, AvaliableUnitsForAttackSys attackSys)
    {
        // This is the largest level gap still allowed, in either direction.
        int attackFailLevel = BaseModel<GlobalsModel>.FindByName("ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE", 1).NumberValue;

        bool valid = true;
        string alertMessage = null;
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        int playerLevel = player.getPlayerInfo().getPlayerLevel();

        //does not have units to send to attack
        if (!attackSys.unitsSentToAttack() && !attackSys.hasUnitsToAttack())
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_NO_ARMY);
            valid = false;
        }
        //units not in base
        else if (!attackSys.isAtMyBase())
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_ARMY_NOT_IN_BASE);
            valid = false;
        }
        //player to big to send attack
        else
        {
            // Example: with a limit of 5 and player level 20, target level 26 gives a gap of 6 and
            // fails, while 25 gives exactly 5 and passes. PvP and non-PvP targets use the same
            // rule here.
            int levelDifference = 0;
            if (nodeInfo.model.isPVP())
            {
                levelDifference = Mathf.Abs(playerLevel - nodeInfo.model.Level);
                if (Mathf.Abs(levelDifference) > attackFailLevel)
                {
                    alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_LEVEL_DIFFERENCE, new KeyValuePair<string, string>("<level>", attackFailLevel.ToString()));
                    valid = false;
                }
            }
            else
            {
                levelDifference = Mathf.Abs(playerLevel - nodeInfo.model.Level);
                if (levelDifference > attackFailLevel)
                {
                    alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_LEVEL_DIFFERENCE, new KeyValuePair<string, string>("<level>", attackFailLevel.ToString()));
                    valid = false;
                }
            }
        }

        //other player is shileded
        if (valid && !SingletonEntity<GlobalTimePlanner>.Instance.isComplete(nodeInfo.shieldCompleteTime))
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_SHIELD_ACTIVE);
            valid = false;
        }
        //other player is not online
        if (valid && !SingletonEntity<GlobalTimePlanner>.Instance.isComplete(nodeInfo.online))
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_TARGET_ONLINE);
            valid = false;
        }
        //player is captured
        if (valid && !string.IsNullOrEmpty(nodeInfo.capturedId))
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_TARGET_CAPTURED);
            valid = false;
        }
        //player is under attack
        if (valid && SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(nodeInfo.underAttack) > 0.0)
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_ALREADY_UNDER_ATTACK);
            valid = false;
        }
        //check this player is not moving base
        if (valid)
        {
            // A base that is moving is checked before the target's, so the player's own move
            // message wins when both apply.
            BigMapMoveInfo moveInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().getBigMapMoveInfo();
            if (moveInfo != null && moveInfo.isMoving())
            {
                alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_ARMY_FAIL_BASE_MOVE_IS_MOVING);
                valid = false;
            }
            //check other player is moving base
            else
            {
                if (isNodeMovingBase(nodeInfo))
                {
                    alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_OTHER_BASE_IS_MOVING);
                    valid = false;
                }

            }
        }


        if (!valid)
        {
            Singleton<BothGUIManager>.Instance.showMessage(alertMessage, Color.red);
        }

        return valid;
    }

    public static bool checkOnEnterBattleConstraints(BigMapNodeInfo nodeInfo, AvaliableUnitsForAttackSys attackSys)
    {
        bool valid = true;
        string alertMessage = null;

        //other player is not online
        if (valid && !SingletonEntity<GlobalTimePlanner>.Instance.isComplete(nodeInfo.online))
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_TARGET_ONLINE);
            valid = false;
        }

        if (!valid)
        {
            Singleton<BothGUIManager>.Instance.showMessage(alertMessage, Color.red);
        }

        return valid;
    }

    /// <summary>
    /// Looks up the big-map moves involving this node through the move controller and walks them
    /// from last to first. It returns true on the first one tagged with the movable-base TID, and
    /// false for an empty list.
    /// </summary>
    public bool isNodeMovingBase(BigMapNodeInfo nodeInfoOther)
    {
        string otherNodeID = nodeInfoOther.ID;
        IList<BigMapMoveInfo> moves = Singleton<BigMap>.Instance.getMoveController().getMovesThatInvolve(otherNodeID, "-1");
        int removed = moves.Count;
        while(removed-- > 0)
        {
            if (moves[removed].moveTID == TID.TID_BIG_MAP_MOVABLE_BASE)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The scout must be at the player's base, and that base must not be moving. For a quest-giver
    /// node, the quest cooldown must also have run out.
    /// </summary>
    public bool checkSendScoutMoveConstraints(BigMapNodeInfo nodeInfo, AvaliableUnitsForScoutSys scoutSys)
    {
        bool valid = true;
        string alertMessage = null;

        //Check if player is at his base
        if (!scoutSys.isAtMyBase())
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_SCOUT_NOT_IN_BASE);
            valid = false;
        }
        else
        {
            //Check player is not moving base
            BigMapMoveInfo moveInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().getBigMapMoveInfo();
            if (moveInfo != null && moveInfo.isMoving())
            {
                alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_SCOUT_FAIL_BASE_MOVE_IS_MOVING);
                valid = false;
            }
        }

        //Check if this is a QuestGuy and its avaliable to do the quest
        if (valid && nodeInfo.model.isQuestGuy())
        {
            QuestGuyHistory history = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys().getQuestGuyHistory();
            double remaining = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(history.nextQuestAvaliable);
            if (remaining > 0.0)
            {
                // The remaining cooldown is formatted and put in place of the "<current>"
                // placeholder in the failure text.
                KeyValuePair<string, string> replace = new KeyValuePair<string, string>("<current>", TimeUtils.getTimeString(remaining, false, 2));
                alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_NEXT_QUEST_AVALIABLE_FAIL_TEXT, replace);
                valid = false;
            }
        }



        if (!valid)
        {
            Singleton<BothGUIManager>.Instance.showMessage(alertMessage, Color.red);
        }

        return valid;
    }

    /// <summary>
    /// Repeats only the quest cooldown test from the scout move check, for when the scout arrives.
    /// </summary>
    public static bool checkOnEnterScoutConstraints(BigMapNodeInfo nodeInfo, AvaliableUnitsForScoutSys attackSys)
    {
        bool valid = true;
        string alertMessage = null;
        //Check if its a quest guy and he is avaliable to do the quest
        if (valid && nodeInfo.model.isQuestGuy())
        {
            QuestGuyHistory history = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys().getQuestGuyHistory();
            double remaining = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(history.nextQuestAvaliable);
            if (remaining > 0.0)
            {
                KeyValuePair<string, string> replace = new KeyValuePair<string, string>("<current>", TimeUtils.getTimeString(remaining, false, 2));
                alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_NEXT_QUEST_AVALIABLE_FAIL_TEXT, replace);
                valid = false;
            }
        }

        if (!valid)
        {
            Singleton<BothGUIManager>.Instance.showMessage(alertMessage, Color.red);
        }

        return valid;
    }

    /// <summary>
    /// spawnx and spawny are in battle grid space. They are mapped to the coarser hierarchy grid,
    /// because protection areas and blocked cells are stored per hierarchy cell.
    /// </summary>
    public static bool checkCanSpawnUnitConstraints(BattleMap battleMap, SpawnProtectionArea spawnProcArea, AttackItem AItemInfo, int spawnx, int spawny)
    {
        Point hrchGridSpawn = GridExtensions.gridSpaceToGridSpace(spawnx, spawny, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

        string message = null;
        bool valid = true;

        // The protection area is tested first, and only this failure paints the area red to show
        // where units can't go.
        if (battleMap.map.isSpawnProtectionArea(hrchGridSpawn))
        {
            _currentTIDMsg = TID.TID_INVALID_PLACEMENT;
            message = TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT);
            spawnProcArea.paintRedIfSpawnInProcArea();
            valid = false;
        }
        else if (battleMap.map.isHrchCellBlocked(hrchGridSpawn))
        {
            _currentTIDMsg = TID.TID_INVALID_PLACEMENT;
            message = TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT);
            valid = false;
        }
        else if (!AItemInfo.isMoreThanZero())
        {
            // The item is used up. The text depends on whether other unit types still have troops
            // left.
            if (UnitItem.getAllUnitsRemaining() > 0)
            {
                _currentTIDMsg = TID.TID_OTHER_TROOP_LEFT;
                message = TextModel.findByNameAndReplaceLbs(TID.TID_OTHER_TROOP_LEFT);
            }
            else
            {
                _currentTIDMsg = TID.TID_ALL_TROOPS_USED;
                message = TextModel.findByNameAndReplaceLbs(TID.TID_ALL_TROOPS_USED);
            }
            valid = false;
        }

        if (!valid)
        {
            // A message is shown when the failure type changes or when more than _msgFrequency
            // seconds have passed. Example: a placement failure shown at 10.0s, repeated at 10.5s,
            // is suppressed, and shown again at 11.2s.
            if (_currentTIDMsg != _lastTIDMsg || (Time.realtimeSinceStartup - _timestamp) > _msgFrequency)
            {
                _timestamp = Time.realtimeSinceStartup;
                _lastTIDMsg = _currentTIDMsg;
                Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
            }
        }

        return valid;
    }

    public static bool checkCanSpawnSpellConstraints(BattleMap battleMap, AttackItem AItemInfo, Point cell)
    {
        bool valid = true;
        string message = null;

        // Both an empty item and one that can't spawn show the same mana message.
        if (!AItemInfo.isMoreThanZero())
        {
            message = TextModel.findByNameAndReplaceLbs(TID.TID_ALL_MANA_USED);
            valid = false;
        }
        else if (!AItemInfo.canSpawn())
        {
            message = TextModel.findByNameAndReplaceLbs(TID.TID_ALL_MANA_USED);
            valid = false;
        }

        // This runs even after a mana failure. If it also fails, its message replaces the mana
        // one.
        if (AItemInfo.getTID() == TID.TID_SPELL_ATTACK_BUILDING)
        {
            Point hrchCell = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Building building = null;
            bool isNotWall = false;
            // The spell needs a building that is not a wall on the target hierarchy cell. An empty
            // cell fails too.
            if (battleMap.map.hrchCellToBuilding.TryGetValue(hrchCell, out building))
            {
                if (building.buildingModel.TID != TID.TID_BUILDING_WALL)
                {
                    isNotWall = true;
                }
            }

            if (!isNotWall)
            {
                message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CANNOT_SPAWN_ATTACK_BUILDING_SPELL);
                valid = false;
            }
        }


        if (!valid)
        {
            Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
        }

        return valid;
    }

    /// <summary>
    /// Refuses to start a new base move while the current move info reports moving. A null move
    /// info passes.
    /// </summary>
    public static bool checkCanCreateMoveBaseInfo(BigMapMoveBaseSys moveBaseSys)
    {
        bool valid = true;
        string alertMessage = null;

        if (moveBaseSys.getBigMapMoveInfo() != null && moveBaseSys.getBigMapMoveInfo().isMoving())
        {
            alertMessage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_BASE_MOVE_IS_MOVING);
            valid = false;
        }

        if (!valid)
        {
            Singleton<BothGUIManager>.Instance.showMessage(alertMessage, Color.red);
        }

        return valid;
    }
}
