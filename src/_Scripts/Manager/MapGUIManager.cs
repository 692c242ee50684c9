/*
 * Map screen actions; returnToHome asks SceneManager to load the main player's game state.
 */
using UnityEngine;

public class MapGUIManager : Singleton<MapGUIManager>
{
    public void returnToHome()
    {
        SceneManager.Instance.loadMainPlayerGameState();
    }

    public void returnToOccupyHome()
    {
    }

    public void returnToScoutVillage()
    {
    }
}
