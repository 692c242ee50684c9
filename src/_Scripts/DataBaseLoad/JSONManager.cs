/*
 * Singleton that loads a player's game state as a JSON node and raises loading-stage events for
 * observers. chooseFromAndLoadGameState is a coroutine: except on the first scene load, it sends
 * one of three server commands (replay, tutorial state or player state) and waits frame by frame
 * until reqComplete stores the ClientAction and sets reqDone. On the first load it uses the
 * response already held by StartGameFlow instead. Reading and writing state go through a new
 * GameStateVP400 on each call. The on… methods let other code raise the remaining stage events.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using GarnoVik.Game;
using GarnoVik.Loading;

public delegate void Loading();

public class JSONManager : Singleton<JSONManager>
{
    public event Loading OnMapStartLoading;
    public event Loading OnMapWasLoaded;
    public event Loading OnBuildingsStartLoading;
    public event Loading OnBuildingsWereLoaded;
    public event Loading OnUnitsStartLoading;
    public event Loading OnUnitsWereLoaded;
    public event Loading OnPlayerInfoWasLoaded;
    public event Loading OnReplaysWereLoaded;
    public event Loading OnHeroEquipmentStartLoading;
    public event Loading OnHeroEquipmentWereLoaded;

    /// <summary>
    /// Shared between the coroutine and the reqComplete callback; reset before each request.
    /// </summary>
    private bool reqDone;
    private ClientAction clAction;

    /// <summary>
    /// Makes sure the tutorial state is requested only once per tutorial session.
    /// </summary>
    private bool tutDownloaded;

    public IEnumerator chooseFromAndLoadGameState(string gameStateID, System.Action<int> onComplete)
    {
        enabled = true;
        // Clears the flag when the tutorial is not being played, so the next tutorial session
        // downloads again.
        tutDownloaded &= Singleton<GameInfo>.Instance.playingTutorial;

        // notify observers of this event
        if (OnMapStartLoading != null)
            OnMapStartLoading();

        JSONNode gameStateNode = null;

        if (!Singleton<SceneManager>.instance.isLoadingForTheFirstTime())
        {
            reqDone = false;
			bool replayOn = Singleton<SceneManager>.Instance.isReplay();
            if (replayOn)
            {
                Client.sendCmd(CMD.GetReplay, reqComplete, new string[] { gameStateID});
            }
            else if (Singleton<GameInfo>.Instance.playingTutorial && !tutDownloaded)
            {
                tutDownloaded = true;
                Client.sendCmd(CMD.GetTutorialGameState, reqComplete, new string[] { });
            }
            else
            {
				Client.sendCmd(CMD.GetPlayerGameState, reqComplete, new string[]{gameStateID});
            }

            // Polls once per frame until the callback reports that the request finished.
            while (!reqDone)
            {
                yield return null;
            }

            // A failed request reports 0 and stops without raising OnMapWasLoaded.
            if(!clAction.success())
            {
                Debug.Log("-- Succes FAIL");

                onComplete(0);

                yield break;
            }

            gameStateNode = clAction.getResponse();
        }
        else
        {
            gameStateNode = StartGameFlow.Instance.clientAction.getResponse();
        }

        // A null or empty state is only logged; the load still raises OnMapWasLoaded and reports
        // 1.
        if (gameStateNode == null || gameStateNode.Count == 0)
        {
            Debug.Log("Game State data is null or empty for mapName: " + gameStateID);
        }
        else
        {
			loadPlayerGameState(gameStateNode);
        }
        // notify observers of this event
        if (OnMapWasLoaded != null)
            OnMapWasLoaded();

        onComplete(1);

        yield return true;
    }

    private void reqComplete(ClientAction clientAction)
    {
        // Undoes the enabled = true set when the load started.
        enabled = false;
        clAction = clientAction;
        reqDone = true;
    }

    public void loadPlayerGameState(JSONNode gameState)
    {
        // Each call uses a new GameStateVP400 that is given this manager.
        new GameStateVP400(this).loadPlayerGameState(gameState);
    }

    public JSONNode getPlayerGameState(Player player)
    {
        return new GameStateVP400(this).getPlayerGameState(player);
    }

    public void loadBigMapNodes(JSONNode bigMapCellState, int startIndx, int count)
    {
        new GameStateVP400(this).loadBigMapNodesState(bigMapCellState, startIndx, count, Singleton<BigMap>.instance);
    }

    public JSONNode getBigMapCellIDState(int cellID)
    {
        return new GameStateVP400(this).getBigMapCellIDState(cellID);
    }

    public void onMapStartLoading()
    {
        // notify observers of this event
        if (OnMapStartLoading != null)
            OnMapStartLoading();
    }

    public void onMapWasLoaded()
    {
        // notify observers of this event
        if (OnMapWasLoaded != null)
            OnMapWasLoaded();
    }

    public void onBuildingsStartLoading()
    {
        // notify observers of this event
        if (OnBuildingsStartLoading != null)
            OnBuildingsStartLoading();
    }

    public void onBuildingsWereLoaded()
    {
        // notify observers of this event
        if (OnBuildingsWereLoaded != null)
            OnBuildingsWereLoaded();
    }

    public void onUnitsStartLoading()
    {
        // notify observers of this event
        if (OnUnitsStartLoading != null)
            OnUnitsStartLoading();
    }

    public void onUnitsWereLoaded()
    {
        // notify observers of this event
        if (OnUnitsWereLoaded != null)
            OnUnitsWereLoaded();
    }

    public void onHeroEquipmentStartLoading()
    {
        // notify observers of this event
        if (OnHeroEquipmentStartLoading != null)
            OnHeroEquipmentStartLoading();
    }

    public void onHeroEquipmentWereLoaded()
    {
        // notify observers of this event
        if (OnHeroEquipmentWereLoaded != null)
            OnHeroEquipmentWereLoaded();
    }

    public void onPlayerInfoWasLoaded()
    {
        //notify observers of this event
        if (OnPlayerInfoWasLoaded != null)
            OnPlayerInfoWasLoaded();
    }

    public void onReplaysWereLoaded()
    {
        //notify observers of this event
        if (OnReplaysWereLoaded != null)
            OnReplaysWereLoaded();
    }
}
