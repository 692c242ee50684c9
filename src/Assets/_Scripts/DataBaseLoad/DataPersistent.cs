/*
 * Holds up to two Player objects, one in a main slot and one in an other slot, and records which
 * slot the battle map shows. setPlayer disposes whatever the chosen slot held, stores the new
 * player and then raises OnPlayerWasLoaded. The getters return null for a slot until it has been
 * set.
 */
using UnityEngine;

public class DataPersistent : Singleton<DataPersistent>
{
    public delegate void PlayerLoaded(Player p, bool mainP);
    public event PlayerLoaded OnPlayerWasLoaded;

    private const int MAIN_PLAYER = 0;
    private const int OTHER_PLAYER = 1;
    /// <summary>
    /// Starts at the main slot, so getPlayerOfTheBattleMap returns the main player until
    /// updatePlayerOfTheBattleMap(false) is called.
    /// </summary>
    private int battleMapPlayer = MAIN_PLAYER;
    private Player[] players = new Player[2];

    public void setPlayer(Player player, bool isMainPlayer)
    {
        if (isMainPlayer)
        {
            if (players[MAIN_PLAYER] != null)
            {
                players[MAIN_PLAYER].dispose();
            }

            players[MAIN_PLAYER] = player;
        }
        else
        {
            if (players[OTHER_PLAYER] != null)
            {
                players[OTHER_PLAYER].dispose();
            }

            players[OTHER_PLAYER] = player;
        }

        if (OnPlayerWasLoaded != null)
            OnPlayerWasLoaded(player, isMainPlayer);
    }

    public Player getOtherPlayer()
    {
        return players[OTHER_PLAYER];
    }

    public Player getMainPlayer()
    {
        return players[MAIN_PLAYER];
    }

    public Player getPlayerOfTheBattleMap()
    {
        return players[battleMapPlayer];
    }

    public void updatePlayerOfTheBattleMap(bool isMainPlayerBase)
    {
        this.battleMapPlayer = isMainPlayerBase ? MAIN_PLAYER : OTHER_PLAYER;
    }

    public void clear()
    {
    }
}
