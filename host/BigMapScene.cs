// The host's builder of BigMapScene: its objects, with only the fields the code reads wired.
using UnityEngine;
using TMPro;

public static partial class GameHost
{
    static void buildBigMapScene()
    {
        GameObject bigMapScene = new GameObject("BigMapScene");
        child(bigMapScene.transform, "Map");
        bigMapScene.AddComponent<BigMap>();
    }
}
