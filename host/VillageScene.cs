// The host's builder of VillageScene: its objects, with only the fields the code reads wired.
using UnityEngine;
using TMPro;

public static partial class GameHost
{
    static void buildVillageScene()
    {
        new GameObject("VillageObjects");
        GameObject both = new GameObject("BothGUIManager");
        child(both.transform, "PoolsContainer");
        GameObject message = child(both.transform, "PoolsContainer/Message");
        child(message.transform, "Text").AddComponent<TextMeshProUGUI>();
        BothGUIManager bothGUIManager = both.AddComponent<BothGUIManager>();
        bothGUIManager._prefabMessage = message;
        bothGUIManager._messagesContainer = child(both.transform, "Messages").transform;
    }
}
