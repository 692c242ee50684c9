/*
 * Read-only summary of a replay, as implemented by ReplayLog: its players, result, rewards, items,
 * ID and how long ago the battle ended.
 */
using System.Collections.Generic;

namespace GarnoVik.Replay
{
    public interface IShortReplayLog
    {
        ReplayLog.State getState();
        bool isAttackReplay();
        bool isVictory();
        string getAttackerName();
        int getAttackerLevel();
        string getDefenderName();
        int getDefenderLevel();
        float getBattlePercentage();
        int getGold();
        int getFood();
        IList<BattleItem> getBattleItems();
        string getReplayID();
        double getBattleTimeAgo();
    }
}
