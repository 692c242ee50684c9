/*
 * An in-game debug menu, drawn with Unity's immediate-mode GUI, for editing and testing battle
 * maps: it toggles the debug bar and editing mode, creates, loads, saves and deletes maps, tests a
 * map as an attack, regenerates the big map and resets the game state. Update latches key presses
 * into flags, and OnGUI consumes them on a later GUI pass while drawing the window selected by
 * guiMenuState. Before a scene change the time scale is raised to 4 and the old value is kept in
 * oldTimeScale; handlers on SceneManager.OnBattleMapSceneWasLoaded restore it once the battle map
 * has loaded. The map-list windows read mapsInfos and mapNames, so loadBattleMaps has to run
 * before any of them is shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class GUIDebugMenu : Singleton<GUIDebugMenu> {

    /// <summary>
    /// Starting value of nextMap, and the lower bound that loadPrevBattleMap wraps at; with 20
    /// maps, stepping back from 6 gives 5, which wraps to 20 - 6 = 14.
    /// </summary>
    private const int MIN_NEXT_MAP_START_OFFSET = 6; //we don't want to have tutorials open when loading the next battleMap

    /// <summary>
    /// True from testMapBehavior until cancelTestBehavior; while set, Ctrl+T cancels instead of
    /// testing and the main window shows only the Cancel Test button.
    /// </summary>
    public static bool testingMap = false;
    /// <summary>
    /// Set whenever a map is loaded, created or tested; while set, the scene-loaded handler
    /// restores oldTimeScale and OnDestroy marks the game state as not saved.
    /// </summary>
    public static bool debugTesting = false;

    /// <summary>
    /// True after "New map"; while set, both save paths open the save-as window instead of saving
    /// in place, and Ctrl+T does nothing. loadBattleMap clears it.
    /// </summary>
    public static bool emptyMap = false;
    /// <summary>
    /// Counter for names given to maps tested from the empty base; "#0000" pads to four digits, so
    /// 7 becomes "test_0007", and the counter rises after each such save.
    /// </summary>
    public static int nextValidEmptyMapID = 0;

    private bool cancelingTheTest = false;
    /// <summary>
    /// Toggled from the main menu; it picks the bar tint in OnGUI and is exposed through isEditing.
    /// </summary>
    public bool debugEditing = false;
    /// <summary>
    /// Set by "New map" and by loading a map; OnDestroy then marks the game state as not saved.
    /// </summary>
    private bool hasEditted = false;

    /// <summary>
    /// Selects the single window OnGUI draws on each pass; menuClosed draws no window.
    /// </summary>
    private enum State
    {
        menuClosed,
        mainMenuWin,
        loadMapWin,
        testMapWin,
        saveMapWin,
        loadReplayWin,
        deleteMapWin
    }

    private State guiMenuState = State.menuClosed;

    /// <summary>
    /// Rows from NPCModel.getAllExcelRows, with the most recently loaded map moved to the front;
    /// mapNames holds the same order, so a grid index also indexes this list.
    /// </summary>
    private IList<NPCModel> mapsInfos;
    private string[] mapNames;
    /// <summary>
    /// Replay file names without extensions, filled by loadReplays.
    /// </summary>
    private string[] replayNames;

    //Indexes
    private int mapIndx;
    /// <summary>
    /// Selected rows in the map grid and the replay grid; mapIndx is also set when stepping with
    /// the period and comma keys.
    /// </summary>
    private int replayIndx;

    /// <summary>
    /// Time scale captured before one is forced to 4, restored by the scene-loaded handlers.
    /// </summary>
    private float oldTimeScale = 1.0f;

    //Windows
    private GUIDebugSaveMapWin saveMapWin;
    private BattleMapEditor battleMapCreator;
    /// <summary>
    /// Records that saveMapWin.open has already been called, so the save window opens only once and
    /// its closing is noticed.
    /// </summary>
    private bool saveWinOpen = false;

    private Vector2 loadMapScrollPos;

    /// <summary>
    /// Width is the screen width minus 500 px, evaluated when the component is created, which
    /// leaves space on the right for the 100 px MENU button.
    /// </summary>
    public Rect menuBarRect = new Rect(0, 0, Screen.width-100-150-100-150, 20);
    public static Rect menuBarRectAll = new Rect(0, 0, Screen.width, 20);
    public static Rect menuBarRectDefault = new Rect(0, 0, Screen.width-100-150-100-150, 20);
    public static Rect menuBarRectExtraHeight = new Rect(0, 0, Screen.width-100-150-100-150, 50);

    /// <summary>
    /// Height of each main-menu button; Awake replaces it with a twentieth of the screen height,
    /// e.g. 1080 / 20 = 54.
    /// </summary>
    private int sizey = 40;
    /// <summary>
    /// 300 px wide and centred horizontally, with the top at a tenth of the screen height and the
    /// height at three quarters; at 1080 that is y = 2160 / 20 = 108 and height 810.
    /// </summary>
    private Rect mainWindowRect = new Rect(Screen.width * 0.5f - 150, Screen.height * 2 / 20, 300, (15f * Screen.height / 20));
    private Rect loadMapWindowRect = new Rect(Screen.width * 0.5f - 150, Screen.height * 2 / 20, 300, (15 * Screen.height / 20));
    /// <summary>
    /// False marks the bar text as stale; Update rebuilds mapInformation once and sets this back to
    /// true.
    /// </summary>
    private bool barInfoUpdated = false;
    private string mapInformation = String.Empty;

    //API VAriables
    private bool scapeDown = false;
    private bool ctrlDown = false;
    private bool TKeyDown = false;
    private bool spaceDown = false;
    private bool nextKeyDown = false;
    private bool prevKeyDown = false;
    /// <summary>
    /// Position used by period/comma stepping; loadBattleMap copies mapIndx into it, so stepping
    /// continues from the map last loaded.
    /// </summary>
    private int nextMap = MIN_NEXT_MAP_START_OFFSET;
    /// <summary>
    /// Set by "Play Tutorial" so the next battle-map load adds the tutorial scene.
    /// </summary>
    private bool goingToPlayTut = false;

    //Styles
    public GUIStyle debugEditingStyle;


    /// <summary>
    /// Both child components must be active when Awake runs, because GetComponentInChildren without
    /// arguments skips inactive objects; they are hidden afterwards until used.
    /// </summary>
    private void Awake()
    {
        // sizey is set here rather than in the field initialiser so the height comes from the
        // screen size when Awake runs.
        sizey = Screen.height / 20;

        saveMapWin = this.gameObject.GetComponentInChildren<GUIDebugSaveMapWin>();
        saveMapWin.gameObject.SetActive(false);
        battleMapCreator = this.gameObject.GetComponentInChildren<BattleMapEditor>();
        battleMapCreator.gameObject.SetActive(false);

        // Removed again in OnDestroy.
        SceneManager.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoadedHandler;

        initBigMapNodeForTest();
    }

    void Start()
    {
    }

    private BigMapNodeInfo nodeForTest;
    /// <summary>
    /// Builds the placeholder big-map node that tests attack, placed at the centre cell of the
    /// big-map grid; testMapBehavior replaces its ID with the name of the map under test.
    /// </summary>
    private void initBigMapNodeForTest() 
    {
        nodeForTest = new BigMapNodeInfo();
        nodeForTest.playerName = "test MAP";
        nodeForTest.ID = "99999";
        nodeForTest.model = BigMapNodeModel.getByTID(TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A);
        nodeForTest.cell = new Point(Constants.BIG_MAP_GRID_SPACE.numCols / 2, Constants.BIG_MAP_GRID_SPACE.numRows / 2);
    }

    /// <summary>
    /// OnGUI can run several times per frame, once per GUI event, and a latched key flag is handled
    /// on the first pass that sees it. The early return also stops the shortcuts while the GUI is
    /// hidden, so their flags stay set until it is shown again.
    /// </summary>
    private void OnGUI()
    {
        if (!global::Singleton<DebugConstants>.Instance.drawGUI)
        {
            return;
        }

        // The MENU button or Escape toggles between the main window and no window. In both
        // directions the editor's example prefab is removed and the editor is deactivated, and
        // touch input is disabled while the menu is open.
        if (GUI.Button(new Rect(Screen.width - 100, 0, 100, 50), "MENU") || scapeDown)
        {
            battleMapCreator.deleteExamplePrefab();
            battleMapCreator.active = false;
            scapeDown = false;
            battleMapCreator.setInputEnabled(true);

            if (guiMenuState == State.mainMenuWin)
            {
                guiMenuState = State.menuClosed;
                Singleton<TouchController>.Instance.enabled = true;
            }
            else
            {
                guiMenuState = State.mainMenuWin;
                Singleton<TouchController>.Instance.enabled = false;
            }
        }

        if (global::Singleton<DebugConstants>.Instance.drawGUI)
        {
            if (debugEditing)
            {
                // Red at half alpha while editing and dark grey otherwise; the same colour becomes
                // GUI.backgroundColor for everything drawn later in this pass.
                debugEditingStyle.normal.textColor = new Color(1.0f, 0, 0, 0.5f);
            }
            else
            {
                debugEditingStyle.normal.textColor = new Color(0, 0, 0, 0.7f);
            }
            GUI.backgroundColor = debugEditingStyle.normal.textColor;

            GUILayout.BeginHorizontal();
            GUIStyle aux = new GUIStyle();
            aux.fontStyle = FontStyle.Bold;
            aux.onNormal.textColor = Color.white;
            aux.fontSize = 16; 

            GUI.Box(menuBarRect, string.Empty, debugEditingStyle);
            GUILayout.Label(mapInformation, aux);
            GUILayout.EndHorizontal();
        }

        
        // Every window uses id 132515, which works because the switch draws only one window per
        // pass; the rectangle GUILayout.Window returns is stored so a dragged window keeps its
        // position.
        switch (guiMenuState)
        {
            case State.mainMenuWin:
                Singleton<TouchController>.Instance.enabled = false;
                mainWindowRect = GUILayout.Window(132515, mainWindowRect, mainWindowHandler, "Main Menu");
                break;
            case State.loadMapWin:
                Singleton<TouchController>.Instance.enabled = false;
                loadMapWindowRect = GUILayout.Window(132515, loadMapWindowRect, loadMapsWindHandler, "Load Map");
                break;
            case State.loadReplayWin:
                Singleton<TouchController>.Instance.enabled = false;
                GUILayout.Window(132515, loadMapWindowRect, loadReplaysWindHandler, "Load Replay");
                break;
            case State.deleteMapWin:
                Singleton<TouchController>.Instance.enabled = false;
                loadMapWindowRect = GUILayout.Window(132515, loadMapWindowRect, deleteMapWindHandler, "Delete Map");
                break;
            case State.testMapWin:
                Singleton<TouchController>.Instance.enabled = false;
                loadMapWindowRect = GUILayout.Window(132515, loadMapWindowRect, testMapsWindHandler, "Test Map");
                break;
            // The save window is opened once, and isOpen is then polled on each pass; when the
            // window closes itself, the main menu comes back.
            case State.saveMapWin:
                Singleton<TouchController>.Instance.enabled = false;
                if (!saveWinOpen)
                {
                    saveWinOpen = true;
                    saveMapWin.open(false);
                }

                if (saveWinOpen && !saveMapWin.isOpen)
                {
                    saveWinOpen = false;
                    guiMenuState = State.mainMenuWin;
                }
                break;
            default:
                break;
        }

        // Left Control followed by Space saves in place, or opens save-as for a new empty map.
        // Because ctrlDown is only cleared here and in the T branch, pressing Control earlier and
        // Space on a later frame still counts as the combination.
        if (spaceDown && ctrlDown)
        {
            spaceDown = ctrlDown = false;
            if (!emptyMap)
            {
                saveMapWin.save();
                guiMenuState = State.menuClosed;
                Singleton<TouchController>.Instance.enabled = true;
            }
            else
            {
                guiMenuState = State.saveMapWin;
            }
        }

        // Toggles between starting and cancelling a test, using testingMap; nothing happens for an
        // unsaved empty map.
        if (TKeyDown && ctrlDown)
        {
            TKeyDown = ctrlDown = false;
            if (!emptyMap)
            {
                if (testingMap)
                {
                    cancelTestBehavior();
                }
                else
                {
                    testMapBehavior();
                }
            }
        }

        // The period and comma keys step through the map list; see loadNextBattleMap and
        // loadPrevBattleMap.
        if (nextKeyDown)
        {
            nextKeyDown = false;
            loadNextBattleMap();
        }
        if (prevKeyDown)
        {
            prevKeyDown = false;
            loadPrevBattleMap();
        }
    }

    private void enableScripts(bool enable)
    {
    }

    private void menuBarHandler(int winID)
    {
    }

    /// <summary>
    /// While a test runs, only the cancel button is drawn; otherwise the full list of debug actions
    /// is shown.
    /// </summary>
    private void mainWindowHandler(int windowID)
    {
        GUILayout.BeginVertical();

        if (testingMap)
        {
            if (GUILayout.Button("Cancel Test", GUILayout.Height(sizey)))
            {
                cancelTestBehavior();
            }
        }
        else
        {

            if (GUILayout.Button(global::Singleton<DebugConstants>.Instance.drawGUI ? "HIDE GUI" : "SHOW GUI", GUILayout.Height(sizey)))
            {
                global::Singleton<DebugConstants>.Instance.drawGUI = !global::Singleton<DebugConstants>.Instance.drawGUI;
                guiMenuState = State.menuClosed;
                Singleton<TouchController>.Instance.enabled = true;
            }

            if (GUILayout.Button(debugEditing ? "Disable Editing" : "Enable Editing", GUILayout.Height(sizey)))
            {
                debugEditing = !debugEditing;
                guiMenuState = State.menuClosed;
                Singleton<TouchController>.Instance.enabled = true;
            }
            // Resets the game, which requests the "empty" scene, then calls onBMWLHandlerForEmpty
            // straight away to request the empty base map instead, with all debug flags set for
            // editing it.
            if (GUILayout.Button("New map", GUILayout.Height(sizey)))
            {
                hasEditted = true;
                debugEditing = true;
                debugTesting = true;
                emptyMap = true;
                resetGameState(false);
                onBMWLHandlerForEmpty();
                guiMenuState = State.menuClosed;
                Singleton<TouchController>.Instance.enabled = true;
            }
            if (GUILayout.Button("Go To Big map", GUILayout.Height(sizey)))
            {
                SceneManager.Instance.loadBigMapScene();
                guiMenuState = State.menuClosed;
                Singleton<TouchController>.Instance.enabled = true;
            }

            // The list is reloaded before the window opens, because loadMapsWindHandler reads
            // mapNames and mapsInfos.
            if (GUILayout.Button("Load map", GUILayout.Height(sizey)))
            {
                debugEditing = true;
                loadBattleMaps();
                guiMenuState = State.loadMapWin;
            }

            if (GUILayout.Button("Test Map (Ctrl+T)", GUILayout.Height(sizey)))
            {
                Debug.Log( "testt");
                testMapBehavior();
            }

            // The same branch as the Control+Space shortcut in OnGUI.
            if (GUILayout.Button("Save (Ctrl+S)", GUILayout.Height(sizey)))
            {
                if (!emptyMap)
                {
                    saveMapWin.save();
                    guiMenuState = State.menuClosed;
                    Singleton<TouchController>.Instance.enabled = true;
                }
                else
                {
                    guiMenuState = State.saveMapWin;
                }
            }

            if (GUILayout.Button("Save Map As..", GUILayout.Height(sizey)))
            {
                guiMenuState = State.saveMapWin;
            }

            // The list is refreshed first so that deleteMapWindHandler indexes current data.
            if (GUILayout.Button("Delete Map", GUILayout.Height(sizey)))
            {
                loadBattleMaps();
                guiMenuState = State.deleteMapWin;
            }

            if (GUILayout.Button("Clear BigMap and save it to Json File", GUILayout.Height(sizey)))
            {
                new BigMapSaverDebug().saveEmpty();
                clearBigMapButHome(true);
            }

            if (GUILayout.Button("Close BigMap Sec with 0 nodes and save it to Json File", GUILayout.Height(sizey)))
            {
                new BigMapSaverDebug().closeSectorsWith0NodesAndSave();
            }

            if (GUILayout.Button("Generate rand BigMap & save it to Json File", GUILayout.Height(sizey)))
            {
                generateRandomBigMap(true);
                guiMenuState = State.menuClosed;
                Singleton<TouchController>.Instance.enabled = true;
                Debug.Log("State Reseted. Press stop/play");
            }


            if (GUILayout.Button("Reset Game State", GUILayout.Height(sizey)))
            {
                resetGameState();
            }

            // The flag survives the reset and is handled by onBattleMapSceneWasLoadedHandler once
            // the reset's scene has loaded.
            if (GUILayout.Button("Play Tutorial", GUILayout.Height(sizey)))
            {
                goingToPlayTut = true;
                resetGameState();
                guiMenuState = State.menuClosed;
            }

            if (GUILayout.Button("Close", GUILayout.Height(sizey)))
            {
                guiMenuState = State.menuClosed;
                Singleton<TouchController>.Instance.enabled = true;
            }

        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// The Tutorial object is destroyed first so it is not shown during the reset.
    /// SaveSys.resetingTheGame stays true until onBattleMapSceneWasLoadedHandler clears it; saved
    /// data is deleted, the player's inventory, unit production, buildings and time planner are
    /// shut down, and then the "empty" village scene is loaded.
    /// </summary>
    private void resetGameState(bool loadMainPlayerGameState = true)
    {
        Debug.Log("reseting... ");

        // To not show tutorial while reseting the game
        if (GameObject.Find("Tutorial") != null)
        {
            UnityEngine.Object.DestroyImmediate(GameObject.Find("Tutorial"));
        }

        SaveSys.resetingTheGame = true;
        SaveSys.deleteAll();

        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;

        if(Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().onGameClose();
        }
        Singleton<UnitProductionManager>.Instance.reset();
        Singleton<BuildingManager>.Instance.onGameClose();
        SingletonEntity<GlobalTimePlanner>.Instance.onGameClose();

        Singleton<SceneManager>.Instance.reset(false);

        Singleton<SceneManager>.Instance.loadScene(new BattleMapScene("empty", EScene.Village));
    }

    #region BigMap

    /// <summary>
    /// Builds a big map that keeps only the home node, saves it, and flags the main player's node
    /// ID as changed.
    /// </summary>
    private void clearBigMapButHome(bool saveItToAFile)
    {
        BigMapInfoCtrl bigMapInfoCtrl = new PVEGenerator().clearBigMapButHome();
        SaveLoadBigMapGraphNodeHelper.saveBigMap(bigMapInfoCtrl);
        SaveSys.setMainPlayerNodeIDChanged(true);
    }

    /// <summary>
    /// With saveItToAFile true, a freshly generated cell map is saved and the main player's node ID
    /// is flagged as changed, as in clearBigMapButHome.
    /// </summary>
    private void generateRandomBigMap(bool saveItToAFile)
    {
        BigMapInfoCtrl bigMapInfoCtrl = new PVEGenerator().generateCellMap();
        
        if (saveItToAFile)
        {
            SaveLoadBigMapGraphNodeHelper.saveBigMap(bigMapInfoCtrl);
            SaveSys.setMainPlayerNodeIDChanged(true);
        }
        else
        {
            SaveLoadBigMapGraphNodeHelper.getBigMapJsonStr(bigMapInfoCtrl);
        }
    }

    #endregion //BigMap

    /// <summary>
    /// The order matters here: the socket client is disconnected, the current time scale is
    /// remembered and 4 is forced, and the cloud transition plays instantly. Stale key flags are
    /// cleared so the shortcuts do not fire again after the load. The map is then saved, the test
    /// node points at it, the big-map graph is cleared with that node as the last visited one, and
    /// the attack flow starts against it.
    /// </summary>
    private void testMapBehavior()
    {
        GarnoVik.Game.Client.disconnectSocketClient();

        oldTimeScale = GameObject.Find("TimeScale").GetComponent<TimeScale>().getTimeScale();
        GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(4.0f);

        CloudsController cloudsController = Singleton<SceneManager>.Instance.getTransition().getCloudsController();
        if (cloudsController != null)
        {
            Singleton<SceneManager>.Instance.getTransition().getCloudsController().setPlayInstantly(true);
        }

        debugTesting = true;
        TKeyDown = false;
        nextKeyDown = false;
        prevKeyDown = false;

        testingMap = true;

        string battleMapName = Singleton<SceneManager>.Instance.getCurSceneBattleMapName();
        // A map still on the empty base is saved under a fresh test_ name so the attack has a real
        // map file to load.
        if (NPCModel.isEmptyMapBase(battleMapName))
        {
            battleMapName = "test_" + nextValidEmptyMapID.ToString("#0000");
            saveMapWin.saveAs(battleMapName);
            ++nextValidEmptyMapID;
        }
        else
        {
            saveMapWin.save();
        }

        nodeForTest.ID = battleMapName;

        Singleton<BigMap>.Instance.getGraph().clearAll();
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(nodeForTest);

        attackBaseFlow = new BattleMapScenesFlow();

        // Enemy units come from the scene's DebugSquads object when one exists; otherwise the
        // attack starts with no units.
        UnitInfoController enemyUnits = new UnitInfoController();
        if (GameObject.Find("DebugSquads") != null)
        {
            DebugSquads debugSquads = GameObject.Find("DebugSquads").GetComponent<DebugSquads>();
            for (int i = 0; i < debugSquads.squads.Count; i++)
            {
                int n = 0;
                // With useFoodSquad, every squad adds initalFood units instead of its numUnits, so
                // 3 squads with initalFood 10 add 30 units.
                if (debugSquads.useFoodSquad)
                {
                    debugSquads.foodCounter = debugSquads.initalFood;
                    n = debugSquads.initalFood;
                }
                else
                {
                    n = debugSquads.squads[i].numUnits;
                }

                for (int j = 0; j < n; j++)
                {
                    enemyUnits.addUnitInfo( AdminID.getNextValidID() ,
                                            debugSquads.squads[i].unitType,
                                            debugSquads.squads[i].unitsLevel);
                }
            }
        }

        // debugMana true gives 0 mana and false gives 100.
        int mana = Singleton<DebugConstants>.instance.debugMana == true ? 0 : 100;
        attackBaseFlow.goTo(nodeForTest.ID, nodeForTest.ID, enemyUnits, mana);

        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
    }

    /// <summary>
    /// Created by testMapBehavior; cancelTestBehavior needs it, so a test has to be started first.
    /// </summary>
    private BattleMapScenesFlow attackBaseFlow;

    /// <summary>
    /// Speeds up the return trip, goes back through the attack flow's comeFrom, and subscribes a
    /// one-shot handler that restores oldTimeScale once the battle map has loaded.
    /// </summary>
    private void cancelTestBehavior()
    {
        oldTimeScale = GameObject.Find("TimeScale").GetComponent<TimeScale>().getTimeScale();
        GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(4.0f);

        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
        testingMap = false;

        attackBaseFlow.comeFrom();

        SceneManager.Instance.OnBattleMapSceneWasLoaded += onBMSWLHAfterCanceling;   
    }

    /// <summary>
    /// Unsubscribes first, so it runs for one scene load only.
    /// </summary>
    private void onBMSWLHAfterCanceling() {
        SceneManager.Instance.OnBattleMapSceneWasLoaded -=  onBMSWLHAfterCanceling;
        GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(oldTimeScale);
    }

    /// <summary>
    /// Runs on every battle-map load: it marks the bar text stale, ends the reset flag, adds the
    /// tutorial if one was requested, and restores the time scale after debug loads.
    /// </summary>
    private void onBattleMapSceneWasLoadedHandler()
    {
        barInfoUpdated = false;
        SaveSys.resetingTheGame = false;
        if (goingToPlayTut)
        {
            loadTutorial();
            goingToPlayTut = false;
        }
        //put back old time scale
        if (testingMap || debugTesting)
        {
            GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(oldTimeScale);
        }

    }

    /// <summary>
    /// Requests the empty base map scene; removing itself from the event is harmless whether or not
    /// it was subscribed.
    /// </summary>
    private void onBMWLHandlerForEmpty()
    {
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBMWLHandlerForEmpty;
        Debug.Log(NPCModel.getEmptyBase().Name);
        Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(NPCModel.getEmptyBase().Name, EScene.Village));
    }

    /// <summary>
    /// One-shot handler: it removes itself, deletes the saved map named "0", and restores the time
    /// scale.
    /// </summary>
    private void onBattleMapSceneWasLoadedHandlerForTest()
    {
        barInfoUpdated = false;
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandlerForTest;

        saveMapWin.delete("0");

        GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(oldTimeScale);
    }

    /// <summary>
    /// Loads additively, so the tutorial scene is added on top of the current battle map.
    /// </summary>
    private void loadTutorial()
    {
        Application.LoadLevelAdditive("TutorialScene");
    }

    /// <summary>
    /// After a debug session the game state is marked as not saved; SceneManager.Instance is
    /// checked before unsubscribing.
    /// </summary>
    private void OnDestroy()
    {
        if (debugTesting || hasEditted)
        {
            SaveSys.setGameStateSaved(false);
        }

        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
        }
    }

    /// <summary>
    /// scapeDown is overwritten on every frame with a key press, so it only holds when Escape is
    /// among that frame's keys; the other flags accumulate.
    /// </summary>
    void Update()
    {
        if (Input.anyKeyDown)
        {
            scapeDown = Input.GetKeyDown(KeyCode.Escape);
            ctrlDown |= Input.GetKeyDown(KeyCode.LeftControl);
            spaceDown |= Input.GetKeyDown(KeyCode.Space);
            TKeyDown |= Input.GetKeyDown(KeyCode.T);
            nextKeyDown |= Input.GetKeyDown(KeyCode.Period);
            prevKeyDown |= Input.GetKeyDown(KeyCode.Comma);
        }

        if (!barInfoUpdated)
        {
            barInfoUpdated = true;

            string mapName = Singleton<SceneManager>.Instance.getCurSceneBattleMapName();
            NPCModel model = NPCModel.FindByName(mapName);

            StringBuilder sb = new StringBuilder();
            if (model != null)
            {
                sb.Append("\t\t").Append(" FileName: ").Append(model.LevelFile);
                if (saveMapWin.getBigMapNodeModelSel() != null) 
                {
                    sb.Append(" [TID: ").Append(saveMapWin.getBigMapNodeModelSel().TID).Append(" , ").Append(saveMapWin.getBigMapNodeModelSel().Level).Append("]");
                }
                else
                {
                    sb.Append(" [TID: -, Level: - ]");
                }
                
            }
            

            mapInformation = sb.ToString();
        }
    }

    /// <summary>
    /// GUILayout.Space reserves 370 px so the absolutely placed scroll view fits inside the layout.
    /// Content is 30 px per name and the grid 25 px per row, so 40 maps give 1200 and 1000 px.
    /// </summary>
    private void loadMapsWindHandler(int windowID)
    {
        GUILayout.BeginVertical();
        GUILayout.BeginVertical("box");
        GUILayout.Space(370f);
        loadMapScrollPos = GUI.BeginScrollView(new Rect(10, 30, loadMapWindowRect.width - 20, 360), loadMapScrollPos, new Rect(10, 30, mainWindowRect.width - 30, mapNames.Length * 30));
        mapIndx = GUI.SelectionGrid(new Rect(10, 30, loadMapWindowRect.width - 20, mapNames.Length * 25), mapIndx, mapNames, 1);

        GUI.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Load Map"))
        {
            loadBattleMap();
        }

        if (GUILayout.Button("Close"))
        {
            guiMenuState = State.mainMenuWin;
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

    }

    /// <summary>
    /// Uses mapIndx as an index into mapsInfos, then stores the map's name so the next
    /// loadBattleMaps moves it to the front. This shifts the indexes of the maps that were before
    /// it.
    /// </summary>
    private void loadBattleMap()
    {
        oldTimeScale = GameObject.Find("TimeScale").GetComponent<TimeScale>().getTimeScale();
        GameObject.Find("TimeScale").GetComponent<TimeScale>().setTimeScale(4.0f);

        CloudsController cloudsController = Singleton<SceneManager>.Instance.getTransition().getCloudsController();
        if (cloudsController != null)
        {
            Singleton<SceneManager>.Instance.getTransition().getCloudsController().setPlayInstantly(true);
        }

        nextMap = mapIndx;

        debugTesting = true;
        emptyMap = false;
        Debug.Log("Loading MAP: ====> " + mapsInfos[mapIndx].Name);
        SceneManager.Instance.loadScene(new BattleMapScene(mapsInfos[mapIndx].Name, EScene.Village));
        SaveSys.setString("DEBUG_RECENT_MAPLOADED", mapsInfos[mapIndx].Name);
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
        battleMapCreator.activateAllStaff();
        hasEditted = true;
    }

    /// <summary>
    /// Pre-increments and wraps: with 20 maps, nextMap 19 becomes 20 % 20 = 0, and the starting
    /// value 6 loads index 7.
    /// </summary>
    private void loadNextBattleMap()
    {
        if (mapsInfos == null)
        {
            loadBattleMaps();
        }
        mapIndx = (++nextMap) % mapsInfos.Count;
        loadBattleMap();
    }

    /// <summary>
    /// Steps back and wraps below the offset: with 20 maps, 6 becomes 5 and then 14. Unlike the
    /// forward step, no modulo is applied here.
    /// </summary>
    private void loadPrevBattleMap()
    {
        if (mapsInfos == null)
        {
            loadBattleMaps();
        }

        --nextMap;
        if (nextMap < MIN_NEXT_MAP_START_OFFSET)
        {
            nextMap = mapsInfos.Count - MIN_NEXT_MAP_START_OFFSET;
        }
        mapIndx = nextMap;
        loadBattleMap();
    }

    /// <summary>
    /// Uses the same layout as the map window; the selected name is passed to the main player's
    /// replay system to download and play.
    /// </summary>
    private void loadReplaysWindHandler(int windowID)
    {
        GUILayout.BeginVertical();
        GUILayout.BeginVertical("box");
        GUILayout.Space(370f);
        loadMapScrollPos = GUI.BeginScrollView(new Rect(10, 30, loadMapWindowRect.width - 20, 360), loadMapScrollPos, new Rect(10, 30, mainWindowRect.width - 30, replayNames.Length * 30));
        replayIndx = GUI.SelectionGrid(new Rect(10, 30, loadMapWindowRect.width - 20, replayNames.Length * 25), replayIndx, replayNames, 1);

        GUI.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Load Replay"))
        {
            Debug.Log("YOU WILL LOAD REPLAY: " + replayNames[replayIndx]);
            Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(replayNames[replayIndx]);

            guiMenuState = State.menuClosed;
            Singleton<TouchController>.Instance.enabled = true;
        }

        if (GUILayout.Button("Close"))
        {
            guiMenuState = State.mainMenuWin;
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// After deleting, the list is reloaded so the grid and mapsInfos stay aligned.
    /// </summary>
    private void deleteMapWindHandler(int windowID)
    {
        GUILayout.BeginVertical();
        GUILayout.BeginVertical("box");
        GUILayout.Space(370f);
        loadMapScrollPos = GUI.BeginScrollView(new Rect(10, 30, loadMapWindowRect.width - 20, 360), loadMapScrollPos, new Rect(10, 30, mainWindowRect.width - 30, mapNames.Length * 30));
        mapIndx = GUI.SelectionGrid(new Rect(10, 30, loadMapWindowRect.width - 20, mapNames.Length * 25), mapIndx, mapNames, 1);

        GUI.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Delete Map"))
        {
            string mapName = mapsInfos[mapIndx].Name;
            saveMapWin.delete(mapName);
            loadBattleMaps();
        }

        if (GUILayout.Button("Close"))
        {
            guiMenuState = State.mainMenuWin;
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Same list layout as the load window; both buttons only change which window is shown.
    /// </summary>
    private void testMapsWindHandler(int windowID)
    {
        GUILayout.BeginVertical();
        GUILayout.BeginVertical("box");
        GUILayout.Space(370f);
        loadMapScrollPos = GUI.BeginScrollView(new Rect(10, 30, loadMapWindowRect.width - 20, 360), loadMapScrollPos, new Rect(10, 30, mainWindowRect.width - 30, mapNames.Length * 30));
        mapIndx = GUI.SelectionGrid(new Rect(10, 30, loadMapWindowRect.width - 20, mapNames.Length * 25), mapIndx, mapNames, 1);

        GUI.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Test Map"))
        {
            guiMenuState = State.menuClosed;
            Singleton<TouchController>.Instance.enabled = true;
        }

        if (GUILayout.Button("Close"))
        {
            guiMenuState = State.mainMenuWin;
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Finds the recently loaded name and moves it to index 0. If the name is absent, pos equals
    /// Count, and mapsInfos[pos] throws; that is caught and logged, and the order is left as it
    /// was.
    /// </summary>
    private void loadBattleMaps()
    {
        mapsInfos = NPCModel.getAllExcelRows();

        string debugMapRecentLoaed = SaveSys.getString("DEBUG_RECENT_MAPLOADED", String.Empty);

        bool haveLastONe = !String.IsNullOrEmpty(debugMapRecentLoaed);
        if (haveLastONe)
        {
            int pos = 0;
            for (; pos < mapsInfos.Count; pos++) 
            {
                if (mapsInfos[pos].Name.Equals(debugMapRecentLoaed)) 
                {
                    break;
                }
            }

            //Set the most recent battleMap first in the list
            try
            {
                 NPCModel aux = mapsInfos[pos];
                 mapsInfos.RemoveAt(pos);
                 mapsInfos.Insert(0, aux);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
            }

        }

        mapNames = new string[mapsInfos.Count];

        for (int i = 0; i < mapsInfos.Count; i++)
        {
            mapNames[i] = mapsInfos[i].Name;
        }
    }

    /// <summary>
    /// Two passes: the first counts files whose name lacks "meta" to size the array, and the second
    /// fills it with the text before the first dot, so "a.b.json" becomes "a".
    /// </summary>
    private void loadReplays()
    {
        FileInfo[] info = InputOutputString.getDirFiles("Assets/StreamingAssets/replays/");
        int i = 0;

        int count = 0;
        //Filtering all the replayNames
        foreach (FileInfo f in info)
        {
            if (f.Name.Contains("meta"))
            {
                continue;
            }

            count++;
        }


        replayNames = new string[count];
        foreach (FileInfo f in info)
        {
            if (f.Name.Contains("meta"))
            {
                continue;
            }
            replayNames[i] = f.Name.Split('.')[0];
            i++;
        }
    }


    //Public API
    public bool isEditing()
    {
        return debugEditing;
    }

    /// <summary>
    /// Also resets saveWinOpen so the save window opens again the next time saveMapWin is chosen.
    /// </summary>
    public void closeMainMenu()
    {
        saveWinOpen    = false;
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
    }

    /// <summary>
    /// Refreshes the list so the new name is included, then loads the newly saved map and closes
    /// the menu.
    /// </summary>
    public void saveAsDone(string mapName)
    {
        //faster just to load the new battleMap
        //works until new saving/loading processFinish

        loadBattleMaps();
        SceneManager.Instance.loadScene(new BattleMapScene(mapName, EScene.Village));
        saveWinOpen = false;
        guiMenuState = State.menuClosed;
        Singleton<TouchController>.Instance.enabled = true;
    }

    public bool hasEdittedThisSession()
    {
        return hasEditted;
    }

    /// <summary>
    /// Makes the next Update rebuild the bar text.
    /// </summary>
    public void updateMapName()
    {
        barInfoUpdated = false;
    }

}
