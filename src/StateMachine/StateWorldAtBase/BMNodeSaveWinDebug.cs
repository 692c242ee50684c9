/*
 * Debug IMGUI window for naming a freshly placed big-map node and writing its cell's state to a
 * JSON file. open stores the node, turns off BigMapNodeCreator's click input and shows the object;
 * OnGUI then draws the window each frame; Save or Close hides the object, and OnDisable gives the
 * creator its input back.
 */
using UnityEngine;

public class BMNodeSaveWinDebug : MonoBehaviour
{
	protected const string EXAMPLE = "example";
	protected const string SAVE_NODE = "Save Node";
	private const int WINDOW_ID = 132517;

	protected BigMapGraphNode bigMapGraphNode;
	protected BigMapNodeCreator nodeCreator;
	protected string playerName = EXAMPLE;
	protected string area = EXAMPLE;
	protected Rect saveWindowRect = new Rect(20, 20, 400, 600);

	public virtual void open(BigMapGraphNode bigMapGraphNode)
	{
		this.bigMapGraphNode = bigMapGraphNode;
		// Looked up on each open; when there is none, no input is turned off or restored.
		nodeCreator = FindObjectOfType<BigMapNodeCreator>();
		if (nodeCreator != null)
		{
			nodeCreator.setInputEnabled(false);
		}
		playerName = EXAMPLE;
		area = EXAMPLE;
		gameObject.SetActive(true);
	}

	private void OnGUI()
	{
		// GUILayout.Window returns the possibly dragged rectangle, so storing it keeps the window
		// where the user moved it.
		saveWindowRect = GUILayout.Window(WINDOW_ID, saveWindowRect, saveWindowHandler, SAVE_NODE);
	}

	protected virtual void saveWindowHandler(int windowID)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label("Player name:");
		playerName = GUILayout.TextField(playerName);
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Area:");
		area = GUILayout.TextField(area);
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button(SAVE_NODE))
		{
			save();
			gameObject.SetActive(false);
		}
		if (GUILayout.Button("Close"))
		{
			gameObject.SetActive(false);
		}
		GUILayout.EndHorizontal();
	}

	public virtual void save()
	{
		BigMapNodeInfo bigMapNodeInfo = bigMapGraphNode.getBigMapNodeInfo();
		bigMapNodeInfo.playerName = playerName;
		bigMapNodeInfo.area = area;

		// The node position maps to a sector-grid cell and its index; cell index 42 writes
		// bm_cell_id00042.json, zero-padded to five digits.
		Point cell = GridExtensions.worldSpaceToGridSpace(bigMapGraphNode.getPos(), Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int cellID = GridExtensions.cellToIndx(cell, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		SimpleJSON.JSONNode json = Singleton<JSONManager>.Instance.getBigMapCellIDState(cellID);
		InputOutputString.saveFile(StreamingAssetsPaths.BigMapsFolderPath + "bm_cell_id" + cellID.ToString("00000") + ".json", json.ToString());
	}

	private void OnDisable()
	{
		if (nodeCreator != null)
		{
			nodeCreator.setInputEnabled(true);
		}
	}
}
