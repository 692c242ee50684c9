/*
 * Checks whether a player's shield timer has finished; if not, it logs the battle-map player's
 * name and the remaining shield seconds and returns false, otherwise true.
 */
using UnityEngine;

public static class FakeServerDebug
{
    public static bool canAttack(Player player)
    {
        bool canBeAttacked = true;
        string playerName = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerName();
        if (!SingletonEntity<GlobalTimePlanner>.Instance.isComplete(player.getPlayerInfo().getShieldCT()))
        {
            Debug.Log("Cannot Attack player: " + playerName + ". Remaining ShieldTime: " +
                SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(player.getPlayerInfo().getShieldCT()));
            canBeAttacked = false;
        }
        return canBeAttacked;
    }
}
