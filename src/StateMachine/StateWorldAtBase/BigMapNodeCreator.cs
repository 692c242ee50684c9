/*
 * In debug mode, a left click on an empty spot of the big map creates a node of the configured TID
 * and level there and opens the save window for it.
 */
using UnityEngine;

public class BigMapNodeCreator : MonoBehaviour
{
	public static bool debugOn = false;

	public BMNodeSaveWinDebug _saveWin;
	public TID _nodeTID = TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A;
	public int _nodeLevel = 1;

	private bool _inputEnabled = true;

	public void setInputEnabled(bool inputEnabled)
	{
		_inputEnabled = inputEnabled;
	}

	private void Update()
	{
		// The save window turns input off while it is open, through setInputEnabled.
		if (!debugOn || !_inputEnabled || !Input.GetMouseButtonDown(0))
		{
			return;
		}

		Vector2 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if (Singleton<BigMap>.Instance.isNodeAt(worldPos))
		{
			return;
		}

		BigMapNodeInfo nodeInfo = new BigMapNodeInfo();
		// Each new node takes the next general ID from AdminID.
		nodeInfo.ID = AdminID.getNextValidID().ToString();
		nodeInfo.cell = GridExtensions.worldSpaceToGridSpace(worldPos, Constants.BIG_MAP_GRID_SPACE);
		nodeInfo.playerName = string.Empty;
		nodeInfo.area = string.Empty;
		nodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(_nodeTID, _nodeLevel);

		_saveWin.open(Singleton<BigMap>.Instance.createAndAddBigMapNode(nodeInfo));
	}
}
