using System.Collections.Generic;

namespace GarnoVik.Replay
{
    /// <summary>
    /// What the battle log shows of a replay: the short replay kept in the game state (no command sequence).
    /// </summary>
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
