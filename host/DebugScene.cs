// The host's builder of DebugScene: the developer's debug menu (GUIDebugMenu, an IMGUI menu with its save-map window
// and battle map editor), its switches, the army it tests maps with, the game's time scale and the big map's node creator
// (BigMapNodeCreator, with BigMapNodeCreator.debugOn, and its save-node window). Unity's project kept them
// in a scene of their own, loaded beside the game's scenes once the game data is loaded.
using UnityEngine;

public static partial class GameHost
{
    public static void loadDebugScene()
    {
        UnityHost.registerScene("DebugScene", buildDebugScene);
        UnityHost.loadScene("DebugScene", true);
    }

    static void buildDebugScene()
    {
        new GameObject("DebugConstants", typeof(DebugConstants));
        new GameObject("TimeScale", typeof(TimeScale));
        new GameObject("DebugSquads").AddComponent<DebugSquads>().squads.Add(new DebugSquads.Squad { numUnits = 10 });

        GameObject menu = new GameObject("GUIDebugMenu");
        child(menu.transform, "SaveMapWin").AddComponent<GUIDebugSaveMapWin>();
        child(menu.transform, "BattleMapEditor").AddComponent<BattleMapEditor>();
        menu.AddComponent<GUIDebugMenu>().debugEditingStyle = new GUIStyle();

        BigMapNodeCreator nodeCreator = new GameObject("BigMapNodeCreator").AddComponent<BigMapNodeCreator>();
        nodeCreator._saveWin = child(nodeCreator.transform, "SaveNodeWin").AddComponent<BMNodeSaveWinDebug>();
        nodeCreator._saveWin.gameObject.SetActive(false);
    }
}
