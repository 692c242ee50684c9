// The host's builder of BigMapScene: its objects, with only the fields the code reads wired.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameHost
{
    /// <summary>
    /// The number of bucket objects made under BigMapNodes, named Nodes0 to Nodes3.
    /// </summary>
    const int BigMapNodeBuckets = 4;
    /// <summary>
    /// Applied as the localScale of both selected-node menus. A 100 by 100 button at this scale
    /// spans 100 × 0.01 = 1 unit on each side in the parent's space.
    /// </summary>
    const float BigMapGUIScale = 0.01f;
    static readonly Vector2 BigMapButtonSize = new Vector2(100, 100);

    /// <summary>
    /// Everything except the BigMap component lives under SwapActive. BigMap is added on the root
    /// last, after all of its children exist.
    /// </summary>
    static void buildBigMapScene()
    {
        GameObject bigMapScene = new GameObject("BigMapScene");
        Transform swapActive = child(bigMapScene.transform, "SwapActive").transform;
        child(swapActive, "BigMapTiles");
        Transform nodes = child(swapActive, "BigMapNodes").transform;
        for (int i = 0; i < BigMapNodeBuckets; i++)
            child(nodes, "Nodes" + i);

        Transform worldGUI = child(swapActive, "WorldGUI").transform;
        child(worldGUI, "MovableItemsContainer");
        buildNodeSelectedGUI(worldGUI);
        buildMovableItemSelectedGUI(worldGUI);
        buildMyVillageNodeSelectedGUI(worldGUI);
        buildNodeEnterBattleGUI(worldGUI);
        // This attack GUI is made with no children and no wired fields.
        child(worldGUI, "PVEBigMapNodeAttackGUI").AddComponent<PVEBigMapNodeAttackGUI>();

        child(swapActive, "TouchOnBigMap").AddComponent<TouchOnBigMap>();
        bigMapScene.AddComponent<BigMap>();
    }

    /// <summary>
    /// The layout fields are set by hand and _currentButtons starts as an empty list. Each of the
    /// five buttons carries its TypeButton in a GUIBigMapNodeButton.
    /// </summary>
    static void buildNodeSelectedGUI(Transform parent)
    {
        GameObject guiObject = child(parent, "PVEBigMapNodeSelectedGUI");
        guiObject.transform.localScale = Vector3.one * BigMapGUIScale;
        PVEBigMapNodeSelectedGUI gui = guiObject.AddComponent<PVEBigMapNodeSelectedGUI>();
        gui._currentButtons = new List<PVEBigMapNodeSelectedGUI.TypeButton>();
        gui._distanceBetweenButtons = 0.2f;
        gui._offsetYBase = 0.4f;
        gui._offsetYButton = 0.6f;
        gui._offsetYButtonCurve = 0.3f;

        Transform buttons = child(guiObject.transform, "Buttons").transform;
        // nodeButton returns the Button, so each handler is attached here. Four of the handlers
        // take no argument.
        nodeButton(buttons, "AttackButton", PVEBigMapNodeSelectedGUI.TypeButton.ATTACK).onClick.AddListener(gui.attackHandler);
        nodeButton(buttons, "ScoutButton", PVEBigMapNodeSelectedGUI.TypeButton.SCOUT).onClick.AddListener(gui.scoutHandler);
        nodeButton(buttons, "QuestInfoButton", PVEBigMapNodeSelectedGUI.TypeButton.QUEST_INFO).onClick.AddListener(gui.questInfoHandler);
        nodeButton(buttons, "MoveBaseButton", PVEBigMapNodeSelectedGUI.TypeButton.MOVE_BASE).onClick.AddListener(gui.moveBaseHandler);
        Button home = nodeButton(buttons, "HomeButton", PVEBigMapNodeSelectedGUI.TypeButton.HOME);
        // The home button's own GUIBigMapNodeButton is looked up once, at build time, and captured
        // by the lambda, so each click passes that same component to goHomeHandler.
        GUIBigMapNodeButton homeButton = home.GetComponent<GUIBigMapNodeButton>();
        home.onClick.AddListener(() => gui.goHomeHandler(homeButton));

        childImage(guiObject.transform, "BackGroundButton");
    }

    /// <summary>
    /// bigMapButton adds a Button through childButton&lt;Button&gt;. GetComponent&lt;Button&gt;
    /// therefore finds that Button after the GUIBigMapNodeButton has been added beside it.
    /// </summary>
    static Button nodeButton(Transform buttons, string name, PVEBigMapNodeSelectedGUI.TypeButton type)
    {
        GameObject buttonObject = bigMapButton(buttons, name);
        buttonObject.AddComponent<GUIBigMapNodeButton>()._type = type;
        return buttonObject.GetComponent<Button>();
    }

    static void buildMovableItemSelectedGUI(Transform parent)
    {
        GameObject guiObject = child(parent, "PVEMovableItemSelectedGUI");
        guiObject.transform.localScale = Vector3.one * BigMapGUIScale;
        PVEMovableItemSelectedGUI gui = guiObject.AddComponent<PVEMovableItemSelectedGUI>();
        gui._currentButtons = new List<PVEMovableItemSelectedGUI.TypeButton>();
        gui._distanceBetweenButtons = 0.2f;
        gui._offsetYBase = 0.4f;
        gui._offsetYButton = 0.6f;
        gui._offsetYButtonCurve = 0.3f;

        Transform buttons = child(guiObject.transform, "Buttons").transform;
        // The handlers pair with the buttons as written: RecallButton calls onCallBackHandler and
        // BattleButton calls onAttackHandler.
        movableItemButton(buttons, "InfoButton", PVEMovableItemSelectedGUI.TypeButton.INFO, gui.onInfoHandler);
        movableItemButton(buttons, "RecallButton", PVEMovableItemSelectedGUI.TypeButton.RECALL, gui.onCallBackHandler);
        movableItemButton(buttons, "BoostButton", PVEMovableItemSelectedGUI.TypeButton.BOOST, gui.onBoostHandler);
        movableItemButton(buttons, "BattleButton", PVEMovableItemSelectedGUI.TypeButton.BATTLE, gui.onAttackHandler);
        movableItemButton(buttons, "ScoutButton", PVEMovableItemSelectedGUI.TypeButton.SCOUT, gui.onScoutHandler);
        movableItemButton(buttons, "CancelButton", PVEMovableItemSelectedGUI.TypeButton.CANCEL, gui.onCancelHandler);

        childImage(guiObject.transform, "BackGroundButton");
    }

    /// <summary>
    /// Each lambda captures the button made in this call, so a click hands the handler its own
    /// GUIMovableItemButton with its _type.
    /// </summary>
    static void movableItemButton(Transform buttons, string name, PVEMovableItemSelectedGUI.TypeButton type, System.Action<GUIMovableItemButton> handler)
    {
        GameObject buttonObject = bigMapButton(buttons, name);
        GUIMovableItemButton button = buttonObject.AddComponent<GUIMovableItemButton>();
        button._type = type;
        buttonObject.GetComponent<Button>().onClick.AddListener(() => handler(button));
    }

    /// <summary>
    /// The null onClick leaves the button with no listener, so callers attach one. The cast holds
    /// because child gives every object it makes a RectTransform. Each button is sized 100 by 100
    /// and gets a CanvasGroup and a Box/Cost text.
    /// </summary>
    static GameObject bigMapButton(Transform parent, string name)
    {
        GameObject buttonObject = childButton<Button>(parent, name, null).gameObject;
        ((RectTransform)buttonObject.transform).sizeDelta = BigMapButtonSize;
        buttonObject.AddComponent<CanvasGroup>();
        childText(buttonObject.transform, "Box/Cost");
        return buttonObject;
    }

    static void buildMyVillageNodeSelectedGUI(Transform parent)
    {
        GameObject guiObject = child(parent, "PVEBigMapMyVillageNodeSelectedGUI");
        PVEBigMapMyVillageNodeSelectedGUI gui = guiObject.AddComponent<PVEBigMapMyVillageNodeSelectedGUI>();
        // This home button calls goHomeHandler with no argument, unlike the node menu's home
        // button.
        childButton<Button>(guiObject.transform, "HomeButton", gui.goHomeHandler);
    }

    static void buildNodeEnterBattleGUI(Transform parent)
    {
        GameObject guiObject = child(parent, "PVEBigMapNodeEnterBattleGUI");
        guiObject.AddComponent<PVEBigMapNodeEnterBattleGUI>();
        // EnterBattleBtn gets an Image and a Button with no listener attached.
        childButton<Button>(guiObject.transform, "EnterBattleBtn", null);
    }
}
