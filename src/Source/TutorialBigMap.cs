/*
 * Runs the big-map stage of a tutorial as a Unity component and drives the tutorial director's
 * old-guy image, text box and arrow. init subscribes to scene-manager events. When the map scene
 * loads with the big map open and this component enabled, it hides map GUI panels, schedules
 * initVars after the event's start delay, and hooks cell loading so a tutorial battle node is
 * placed two rows from the player's cell. initVars finds the player's returning resource item and
 * waits for it to arrive. Update then picks EVENT6 or EVENT7 every frame, and checkEvents runs
 * finish and start handlers only when the choice changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class TutorialBigMap : MonoBehaviour
{
    /// <summary>
    /// States that Update chooses between each frame; checkEvents reacts only to changes between
    /// them.
    /// </summary>
    public enum Events
    {
        NONE,
        EVENT6,
        EVENT7
    }

    private TutorialDirector _tutDir;

    [Header("GUI delay")]
    public float _delayOldGuy;
    public float _delayText;

    [Header("GUI positions")]
    public Vector3 _offsetHomeArrow;
    public Vector3 _positionSecondSwipeHand;
    public Vector3 _positionThirdSwipeHand;

    /// <summary>
    /// Both become true in initVars. _event6 is cleared only by finishEvent6, so once it is false
    /// Update moves on to EVENT7.
    /// </summary>
    private bool _event6;
    private bool _event7;

    /// <summary>
    /// Event chosen on the previous frame; both fields start at NONE, so nothing runs until
    /// initVars sets the flags.
    /// </summary>
    private Events _lastEvent;
    private Events _currentEvent;

    private BigMap _bigMap;
    private MovableItem _movableItem;
    /// <summary>
    /// Set when the tracked resource item arrives at its origin; from then on Update stops choosing
    /// EVENT6.
    /// </summary>
    private bool _movementFinished;

    // List to enabled the gameobjects again at the end of the tutorial
    private List<GameObject> _objectsToEnable;
    // Home button in the GUI
    private GameObject _homeButton;
    //Modifications for touch events of events 06 and 07
    private float _modX, _modY;
    //Ignore first moving to protect from small movements
    private bool _ignoreFirstMovement;

    /// <summary>
    /// Id of the planner registered in startEvent6, kept so finishEvent6 can cancel it.
    /// </summary>
    private int _invokeId;

    public void init()
    {
        _tutDir = GetComponent<TutorialDirector>();

        // Removing before adding leaves a single subscription of this handler even if init runs
        // more than once.
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded +=  onMapSceneWasLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneStartLoading +=  onMapSceneStartLoading;
    }

    private void onMapSceneWasLoaded()
    {
        // If the big map is closed or this component is disabled, the handler stays subscribed and
        // checks again on the next load.
        if(Singleton<BigMap>.Instance.bigMapOpen == true && this.enabled == true )
        {
            // Unsubscribing here makes the setup below run once.
            Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
            
            TutorialEventModel nextEvent = BaseModel<TutorialEventModel>.FindByName("Big map old guy 1 thank you");
            // Scheduled before the GUIManager check, so initVars still runs when the early return
            // below is taken.
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), nextEvent.StartDelay, new InvokeTimeFinish(initVars), nextEvent.StartDelay);

            // In the test the gui manager is currently null, because guis like submenu buttons cannot be loaded
            if(Singleton<GUIManager>.Instance == null)
            {
                // Returns before any panel is hidden or the cell hook is added.
                _currentEvent = Events.NONE;
                return;
            }

            _tutDir.hideGUIElements((int)ETutorialGroups_M05.BigMap);

            CustomEventsSystem.sendEvent_tutorial_step04_gotomap();

            // Panels collected here are re-enabled by finishTutorial; the home button is kept
            // apart because startEvent7 shows it again.
            _objectsToEnable = new List<GameObject>();

            // Disable GUIs
            GameObject node_selected = GameObject.Find("PVEBigMapNodeSelectedGUI");
            node_selected.SetActive(false);
            _objectsToEnable.Add(node_selected);

            GameObject moveable_item_selected = GameObject.Find("PVEMovableItemSelectedGUI");
            moveable_item_selected.SetActive(false);
            _objectsToEnable.Add(moveable_item_selected);

            GameObject node_enter_battle = GameObject.Find("PVEBigMapNodeEnterBattleGUI");
            node_enter_battle.SetActive(false);
            _objectsToEnable.Add(node_enter_battle);

            GameObject my_village_node = GameObject.Find("PVEBigMapMyVillageNodeSelectedGUI");
            my_village_node.SetActive(false);
            _objectsToEnable.Add(my_village_node);

            _homeButton = Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject;
            _homeButton.SetActive(false);

            // Remove-then-add keeps a single subscription to cell loading.
            Singleton<BigMap>.Instance.getBigMapRefresh().OnCellLoaded -= onCellLoaded;
            Singleton<BigMap>.Instance.getBigMapRefresh().OnCellLoaded += onCellLoaded;

            // Stores tutorial step value 2 in the save system.
            SaveSys.setString("TUTURIAL_STEPS", 2.ToString());
        }
    }

    /// <summary>
    /// Converts the player's map cell from big-map grid space to sector grid space and then to a
    /// cell index, and acts only when the loaded cell is the player's. The node goes at the player
    /// cell plus (0, 2), e.g. a player at (10, 5) gets the node at (10, 7).
    /// </summary>
    private void onCellLoaded(int cellId)
    {
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        Point playerGridPosition = mainPlayer.getPlayerInfo().getMapCell();
        Point playerGridPositionCellSpace = playerGridPosition.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        int playerCellIndex = playerGridPositionCellSpace.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);

        if (cellId == playerCellIndex)
        {
            Point tutorialGridPosition = playerGridPosition + new Point(0, 2);

            //remove Node behind Tutorial-Barrier
            BigMapNodeInfo nodeToRemove = Singleton<BigMap>.Instance.getGraph().getNodeInfo(tutorialGridPosition);
            // Any node already at that position is removed so the tutorial battle node takes its
            // place.
            if(nodeToRemove != null)
            {
                Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(nodeToRemove.ID, true);
            }

            BigMapNodeInfo tutorialBattleNode = TutorialBattle.createTutorialNode(tutorialGridPosition);
            Singleton<BigMap>.Instance.createAndAddBigMapNode(tutorialBattleNode);
            // Also recorded as the last visited node.
            Singleton<BigMap>.Instance.setLastVisitedNodeInfo(tutorialBattleNode);
        }
    }
    

    /// <summary>
    /// Enabling alone shows nothing: until initVars sets the flags, Update keeps choosing NONE,
    /// which matches _lastEvent.
    /// </summary>
    public void startBigMap()
    {
        enabled = true;
    }

    public void initVars()
    {
        _bigMap = Singleton<BigMap>.Instance;
        _event6 = true;
        _event7 = true;
        
        enabled = true;

        bool found = false;
        IList<MovableItem> aMovableItem = _bigMap.getMovableItems();
        string playerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        // Walks the list from the end and stops at the first match, so the match with the highest
        // index is used.
        for (int i = aMovableItem.Count - 1; !found && i >= 0 ; i--)
        {
            // Matches a resource-type movable item that is coming back and whose destination id
            // equals the player's id.
            if(aMovableItem[i].moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE && 
                aMovableItem[i].moveInfo.comingBack && 
                aMovableItem[i].moveInfo.nodeDestinationID.Equals(playerID))
            {
                _movableItem = aMovableItem[i];
                found = true;
            }
        }

        if(_movableItem!=null)
        {
            // The arrival event flips _movementFinished through onMovementItemCompleted.
            _movableItem.OnBigMapMoveArrivedAtOrigin += onMovementItemCompleted;
        }
        else
        {
            // Thrown after enabled and both flags are already set.
            throw new UnityException("BIG MAP MOVEMENT RESOURCE NOT FOUND AFTER TUTORIAL");
        }
    }

    public void onMovementItemCompleted()
    {
        if(_movableItem != null)
        {
            // Unsubscribes so a later arrival does not call this again.
            _movableItem.OnBigMapMoveArrivedAtOrigin -= onMovementItemCompleted;
        }
        
        _movementFinished = true;
    }

    private void Update()
    {
        if(!enabled)
        {
            return;
        }

        // Check before because _currentEvents is also in this if
        if(_event6 &&  !_movementFinished)
        {
            _currentEvent = Events.EVENT6;
        }
        else if(_event7)
        {
            _currentEvent = Events.EVENT7;
        }
        else
        {
            _currentEvent = Events.NONE;
        }

        // Runs before _lastEvent is updated, so it compares against the previous frame.
        checkEvents();
        _lastEvent = _currentEvent;
    }

    public void checkEvents()
    {
        // Example: the first frame after initVars goes from NONE to EVENT6 and calls startEvent6.
        // After arrival it goes from EVENT6 to EVENT7, calling finishEvent6 and then startEvent7.
        if (_lastEvent != _currentEvent)
        {
            switch (_lastEvent)
            {
                case Events.EVENT6:
                    finishEvent6();
                    break;
                case Events.EVENT7:
                    finishEvent7();
                    break;
            }

            switch (_currentEvent)
            {
                case Events.EVENT6:
                    startEvent6();
                    break;
                case Events.EVENT7:
                    startEvent7();
                    break;
                case Events.NONE:
                    noEvent();
                    break;
            }
        }
    }
    public void startEvent6()
    {
        _tutDir.showOldGuyRightImage(true, _delayOldGuy);
        _tutDir.showTextBoxRight(true, _delayText);

        // Fires nextText 0.1 seconds before the text delay ends; the returned id is kept for
        // cancelling.
        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayText - 0.1f, new InvokeTimeFinish(nextText), _delayText - 0.1f).id;
    }

    public void finishEvent6()
    {
        // Returns early once _event6 is false, so the steps below run only once.
        if(!_event6)
        {
            return;
        }

        _event6 = false; // overwrites the stay for the text which is set in start function

        // Cancels the pending text change and calls nextText at once; with _event6 now false, it
        // sets the event-7 text.
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        nextText();
    }

    public void startEvent7()
    {
        _homeButton.SetActive(true);

        // The old guy is shown only if not already visible, for example when event 6 left it on
        // screen.
        if(!_tutDir.getOldGuyRight().isVisible())
        {
            _tutDir.showOldGuyRightImage(true, 0);
        }

        _tutDir.showTextBoxRight(true, 0);
        _tutDir.showText(true, 0.1f);
        // After 0.1 seconds nextText sets the event-7 text, since _event6 is false by then.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.1f, new InvokeTimeFinish(nextText), 0.1f);

        RectTransform rect = _homeButton.GetComponent<RectTransform>();
        // Offsets the arrow half the button's width right and its full height up, scaled by
        // lossyScale; sizeDelta (100, 40) at scale 1 gives (50, 40, 0).
        Vector3 positionOffset = Vector3.right * rect.sizeDelta.x * 0.5f * rect.lossyScale.x + (Vector3.up * rect.sizeDelta.y) * rect.lossyScale.y;
        Vector3 naviPos = _homeButton.transform.position;

        _tutDir.setArrowPosition(naviPos + positionOffset);
        _tutDir.showArrow(true);
    }

    public void finishEvent7()
    {
        Debug.Log("finishEvent7");
    }

    public void noEvent()
    {
        _tutDir.hideAll(false);
    }
    public void nextText()
    {
        // Text follows the flags in the same priority as Update; with both flags false the text is
        // left unchanged.
        if (_event6)
        {
            _tutDir.setText("Big map old guy 1 thank you");
        }
        else if (_event7)
        {
            _tutDir.setText("Big map old guy 2 prepare in village");
        }
        else
        {
            //Do nothing
        }
    }

    public Events getCurrentEvent()
    {
        return _currentEvent;
    }

    public void finishTutorial()
    {
        // Disabling stops Update from choosing events.
        enabled = false;

        _tutDir.hideAll(false);

        // Enable gui back if it is not battle actually
        for (int i = _objectsToEnable.Count - 1; i >= 0 ; i--)
        {
            _objectsToEnable[i].SetActive(true);
        }

        Singleton<BigMap>.Instance.getBigMapRefresh().OnCellLoaded -= onCellLoaded;

        //remove Node behind Tutorial-Barrier
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        Point playerGridPosition = mainPlayer.getPlayerInfo().getMapCell();
        // Same offset as onCellLoaded, so this removes the tutorial node placed there.
        Point tutorialGridPosition = playerGridPosition + new Point(0, 2);
        
        BigMapNodeInfo nodeToRemove = Singleton<BigMap>.Instance.getGraph().getNodeInfo(tutorialGridPosition);
        if(nodeToRemove != null)
        {
            Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(nodeToRemove.ID, true);
        }
    }

    private void onMapSceneStartLoading(IScene oldScene, IScene newScene)
    {
        // Reads the tutorial node by its id as the last visited node before destroying it, then
        // unsubscribes so this runs once.
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(Singleton<BigMap>.Instance.getGraph().getNodeInfo(TutorialBattle.tutorialPlayerID));
        Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(TutorialBattle.tutorialPlayerID, true);
        Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;
    }

    private void OnDestroy()
    {
        // Exceptions are swallowed because the node may already be gone, for instance after
        // finishTutorial or a scene change.
        if (Singleton<BigMap>.Instance != null && Singleton<BigMap>.Instance.getGraph() != null)
        {
            //try removing Test Node if not already done
            try
            {
                Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(TutorialBattle.tutorialPlayerID, true);
                Singleton<BigMap>.Instance.setLastVisitedNodeInfo(null);
            }
            catch(Exception)
            { }
        }
    }

}
