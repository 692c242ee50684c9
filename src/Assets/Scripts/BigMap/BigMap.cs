/*
 * Runs the world map as a scene singleton. Awake builds the node factory, the sparse node graph,
 * the movement controller, the refresh component and the scroll controller, and hands the refresh
 * to the scroll controller. onOpen centres the camera on the last visited node or on the main
 * player's cell, tells the refresh where the view is going, lays out tiles, and then sets
 * bigMapOpen so that Update scrolls and refreshes each frame. onClose undoes this: it hides node
 * GUIs, closes the refresh, clears the graph, deselects movement and stops tile scrolling. Movable
 * items keep updating while the map is open, and also while the loaded battle-map scene is a
 * village.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigMap : Singleton<BigMap>
{
    /// <summary>
    /// Holds nodes keyed by grid cell; getNodeAt reads it, and onClose and clearGraph empty it.
    /// </summary>
    private BigMapSparseGraph graph;
	private BigMapNodeFactory bigMapNodeFact;
	private BigMapInfoCtrl bigMapInfoCtrlDebug;
	private MoveController movableItemsController;
	private PVEBigMapNodeEnterBattle PVEBigMapNodeEnterBattle;
	public BigMapScroll scrollController;
	/// <summary>
	/// Set at the end of onOpen and cleared in onClose; Update only scrolls and refreshes while it
	/// is true.
	/// </summary>
	public bool bigMapOpen;
	private BigMapRefresh bigMapResfresh;
	private BigMapNodeInfo lastVisitedNodeInfo;
	/// <summary>
	/// Updated each time a battle-map scene loads; while true, movable items keep moving even with
	/// the map closed.
	/// </summary>
	private bool isVillage;
	
	public BigMap()
	{
 	
	}
	
    void Awake()
    {
		// The graph is built on the factory, so the factory has to exist first.
		bigMapNodeFact = new BigMapNodeFactory(this);
		movableItemsController = new MoveController(this);
		graph = new BigMapSparseGraph(bigMapNodeFact);
		bigMapResfresh = new BigMapRefresh(this);
		// Must come after graph and refresh are assigned, because the scroll controller's node
		// scroller reads both back from BigMap's singleton instance and subscribes to refresh
		// events when it is constructed.
		scrollController = new BigMapScroll(bigMapResfresh);
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;

		GarnoVik.Game.GameClientStatus gameClientStatus = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GarnoVik.Game.GameClientStatus>();
		// Lets the map stop its per-frame work before the client disconnects.
		gameClientStatus.OnGameClientIsAboutToDisconnect += onDisconnecting;
    }

	private void onDisconnecting()
	{
		// Disabling the component stops Unity calling Update, so no movement, scrolling or refresh
		// runs after this; the handler then unsubscribes itself.
		this.enabled = false;
		GarnoVik.Game.GameClientStatus gameClientStatus = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GarnoVik.Game.GameClientStatus>();
		gameClientStatus.OnGameClientIsAboutToDisconnect -= onDisconnecting;
	}

	private void onBattleMapSceneWasLoaded()
	{
		isVillage = Singleton<SceneManager>.Instance.isVillage();
	}


	
	void Update()
	{
		float deltaTime = Time.deltaTime;
		if(bigMapOpen || isVillage)
		{
			movableItemsController.update(deltaTime);
		}
		// Scrolling and refresh are given the same camera cell, so both work from the same view.
		if(bigMapOpen)
		{
			Point camCenterCell = GridExtensions.worldSpaceToGridSpace(Camera.main.transform.position, Constants.BIG_MAP_GRID_SPACE);
			scrollController.update(camCenterCell);
			bigMapResfresh.update(deltaTime, camCenterCell);
		}
	}
	
	/// <summary>
	/// Chooses the camera target: the cell of the node set through setLastVisitedNodeInfo if there
	/// is one, otherwise the main player's map cell. It requests the camera move and returns the
	/// cell so that onOpen can pass it to the refresh.
	/// </summary>
	Point cameraGoToNodeCell()
	{
		Point cell = new Point();
		if(lastVisitedNodeInfo != null)
		{
			cell = lastVisitedNodeInfo.cell;
		}
		else
		{
			cell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
		}
		Vector2 dest = GridExtensions.gridSpaceToWorldSpace(cell, Constants.BIG_MAP_GRID_SPACE);
		
		TouchCameraInertiaTest cameraCtrl = Camera.main.GetComponent<TouchCameraInertiaTest>();

		cameraCtrl.moveCameraToPosition(dest, true);
		return cell;
	}

    /// <summary>
    /// Builds a node object from its info without storing it in the graph, unlike
    /// createAndAddBigMapNode.
    /// </summary>
    public BigMapGraphNode createBigMapGraphNode(BigMapNodeInfo bigMapNodeInfo)
    {
		
        return bigMapNodeFact.createBigMapNode(bigMapNodeInfo);
    }
	
	
	/// <summary>
	/// Stores the info in the graph under its cell, then has the graph create the representation at
	/// that cell and returns it.
	/// </summary>
	public BigMapGraphNode createAndAddBigMapNode(BigMapNodeInfo bigMapNodeInfo)
	{
		graph.addNodeInfo(bigMapNodeInfo);
		return graph.createRepresentation(bigMapNodeInfo.cell);
	}
    
	public MovableItem createAndAddMovableItem(BigMapMoveInfo bigMapMoveInfo, int ID)
	{
		return movableItemsController.createAndAddMovableItem(bigMapMoveInfo,ID);
	}
	
	public BigMapSparseGraph getGraph()
	{
		return graph;
	}

    public bool isNodeAt(Vector2 worldPos)
    {
        return getNodeAt(worldPos) != null;
    }

    /// <summary>
    /// Converts the world point to a big-map cell and looks it up. A node whose model TID is
    /// TID_BIG_MAP_NODE_MOVE_BASE counts as no node, so isNodeAt is also false there.
    /// </summary>
    public BigMapGraphNode getNodeAt(Vector2 worldPos)
    {
        Point gridPoint = GridExtensions.worldSpaceToGridSpace(worldPos, Constants.BIG_MAP_GRID_SPACE);
        BigMapGraphNode node = graph.getNode(gridPoint);
		if(node != null && node.getBigMapNodeInfo().model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE)
		{
			return node;
		}
		else
		{
			return null;
		}
    }
	
	public bool isMovementAt(Vector2 worldPos)
	{
		return movableItemsController.isMovementAt(worldPos);
	}
	
	public MovableItem getMovementAt(Vector2 worldPos)
	{
		return movableItemsController.getMovementAt(worldPos);
	}
	
	public IList<MovableItem> getMovableItems()
	{
		return movableItemsController.getMovableItems();
	}

	public MoveController getMoveController()
	{
		return movableItemsController;
	}

	/// <summary>
	/// Uses the main player's player ID as the node ID.
	/// </summary>
	public string getMainPlayerNodeID()
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		string mainPlayerNodeID = player.getPlayerInfo().getPlayerID();
		return mainPlayerNodeID;
	}
	
	public MovableItem getMovableItemByMoveInfoID(int moveID)
	{
		return movableItemsController.getMovableItemByID(moveID);
	}

	public MovableItem getMovableItemOfMoveInfo(BigMapMoveInfo moveInfo)
	{
		return movableItemsController.getMovableItemOfMoveInfo(moveInfo);
	}
	
    public void onClose()
    {
		//If we are not in loading states, we can turn notifications off. If we are loading, the server is not available yet.
		if(Singleton<SceneManager>.Instance != null && !Singleton<SceneManager>.Instance.isLoadingForTheFirstTime())
		{
			GarnoVik.Game.Client.turnBigMapNodeNotificationsOn(false);
		}
		hideNodeGUI();
		bigMapResfresh.onClose();
		// Clearing the flag stops Update from scrolling and refreshing; scrollController.onClose
		// also stops tile updates until setupTilesOnCamera runs again.
		bigMapOpen = false;
		graph.clearAll();
		movableItemsController.setMoveInfoSelected(-1, false);
		
		scrollController.onClose();

    }
	
	public void onOpen()
	{
		// During the first load, notifications are left off, as onClose also does.
		if(!Singleton<SceneManager>.instance.isLoadingForTheFirstTime())
		{
			GarnoVik.Game.Client.turnBigMapNodeNotificationsOn(true);
		}
		// Tile setup below reads the camera position, so the camera move is requested first.
		Point cell = cameraGoToNodeCell();

		bigMapResfresh.goingToBigMapTargetCell(cell);
		scrollController.setupTilesOnCamera(bigMapResfresh);
		// The flag is set only after tile and node scroll setup, so Update never scrolls a
		// half-built window.
		bigMapOpen = true;
		movableItemsController.open();
	}
	

	
	private void onNodesInfoLoaded()
	{

	}
	
	/// <summary>
	/// This hook and the one below hand this map to the main player's quest system.
	/// </summary>
	private void preprocessBigMapInfo()
	{
		QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
		questSys.preprocessBigMap(this);
	}
	
	private void postprocessBigMapInfo()
	{
		QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
		questSys.postprocessBigMap(this);
	}
	
	/// <summary>
	/// Empties the graph without changing open state, GUIs or scrolling, unlike onClose.
	/// </summary>
	public void clearGraph()
	{
		graph.clearAll();
	}
	
	
	/// <summary>
	/// Looks up each GUI by object name and skips any that is absent. The two selection GUIs get
	/// hideButtons; the others get hide.
	/// </summary>
	private void hideNodeGUI()
	{
        GameObject obj = GameObject.Find("PVEBigMapNodeSelectedGUI");
        if (obj != null)
        {
            PVEBigMapNodeSelectedGUI myGUI = obj.GetComponent<PVEBigMapNodeSelectedGUI>();
            myGUI.hideButtons();

        }

        obj = GameObject.Find("PVEMovableItemSelectedGUI");
        if (obj != null)
        {
			PVEMovableItemSelectedGUI myGUI = obj.GetComponent<PVEMovableItemSelectedGUI>();
            myGUI.hideButtons();
			
        }
        obj = GameObject.Find("PVEBigMapNodeAttackGUI");
        if (obj != null)
        {
			PVEBigMapNodeAttackGUI myGUI = obj.GetComponent<PVEBigMapNodeAttackGUI>();
            myGUI.hide();

        }
        obj = GameObject.Find("PVEBigMapMyVillageNodeSelectedGUI");
        if (obj != null)
        {
            PVEBigMapMyVillageNodeSelectedGUI myGUI = obj.GetComponent<PVEBigMapMyVillageNodeSelectedGUI>();
			myGUI.hide();

        }
        obj = GameObject.Find("PVEBigMapNodeEnterBattleGUI");
        if (obj != null)
        {
            PVEBigMapNodeEnterBattleGUI myGUI = obj.GetComponent<PVEBigMapNodeEnterBattleGUI>();
			myGUI.hide();

        }
	}
	
	public BigMapRefresh getBigMapRefresh()
	{
		return bigMapResfresh;
	}
	
	public BigMapNodeInfo getLastVisitedNodeInfo()
	{
		return lastVisitedNodeInfo;
	}

	/// <summary>
	/// After this, the next onOpen centres the camera on this node instead of on the player's cell.
	/// </summary>
	public void setLastVisitedNodeInfo(BigMapNodeInfo nodeInfo)
	{
		lastVisitedNodeInfo = nodeInfo;
	}

	


}
