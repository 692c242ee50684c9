/*
 * Keeps a 3x3 window of big-map sectors centred on the camera (or on a travel target) and loads
 * each sector's nodes from the server. When the camera crosses into a new sector, update
 * accumulates the sector delta and calls reqNodesNow. updateCellStates then marks the cells that
 * fall off the window and rotates the grid so they move to the side being entered.
 * recycleAndRequest gives those cells new ids, recycles their old nodes and asks the server for
 * the new sectors. A reqDone call hands each reply to its cell, which feeds ten nodes per frame to
 * JSONManager and then fires the loaded events.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using C5;

using GarnoVik.Game;
using SimpleJSON;
using Object = UnityEngine.Object;

public class BigMapRefresh
{
	public delegate void CellEvent(int cellID);
	public const string CELL_IDS_TOSTRING_FORMAT = "00000";

	/// <summary>
	/// Sector ids are laid out in rows of BIG_MAP_SECTOR_TILES_PER_COL, so east and west neighbours
	/// differ by 1 and north and south neighbours by one row width.
	/// </summary>
	class CellOffset
	{
		public const int C	= 0;//center
		public const int E	= 1;//east
		public const int W	=-1;//west
		public static int N = Constants.BIG_MAP_SECTOR_TILES_PER_COL;//NORTH
		public static int S = -Constants.BIG_MAP_SECTOR_TILES_PER_COL;//SOUTH
		public static int NE = Constants.BIG_MAP_SECTOR_TILES_PER_COL + 1;
		public static int NW = Constants.BIG_MAP_SECTOR_TILES_PER_COL - 1;
		public static int SW = -Constants.BIG_MAP_SECTOR_TILES_PER_COL - 1;
		public static int SE = -Constants.BIG_MAP_SECTOR_TILES_PER_COL + 1;
	}

	/// <summary>
	/// Sector ids already requested whose reply has not reached the JSONArray overload of reqDone;
	/// recycleAndRequest skips any id marked here, so a sector is not requested twice.
	/// </summary>
	IDictionary<int, bool> prevReq = new Dictionary<int, bool>(9);

	TouchCameraInertiaTest camera;
	Point prevSect;
	bool enabled;
	float disabledSec;
	BigMap bigMap;

	int scrollRight, scrollTop;
	/// <summary>
	/// Nine cells stored row-major with the south row first: 0-2 south, 3-5 middle, 6-8 north, and
	/// column 0 on the west. Index 4 is the camera sector. printArr shows the same layout flipped,
	/// with north on top.
	/// </summary>
	BMCell[] cellMap;
	Point lastCamCenterCell;

	GarnoVik.Game.ClientAction clientAReq;

	Point camTargetDestCell;

	State bmRefreshState;
	int count;

	public BigMapRefresh(BigMap bigMap)
	{
		this.bigMap = bigMap;
		cellMap = new BMCell[9];
		enabled = true;
		for (int i = 0; i < cellMap.Length; i++)
		{
			cellMap[i] = new BMCell(this);
		}
		camera = Camera.main.GetComponent<TouchCameraInertiaTest>();
	}

	/* CELLS */
	public bool areTheseCellsLoaded(int[] cellsIds)
	{
		// Counts down once for each requested id found in NodesLoaded, so an empty array returns
		// true and a repeated loaded id is counted each time.
		var count = cellsIds.Length;
		for (int i = 0; i < cellsIds.Length; i++)
		{
			for(var j = 0; j < cellMap.Length; j++)
			{
				if(cellsIds[i] == cellMap[j].id
				   && cellMap[j].curState == BMCell.State.NodesLoaded)
				{
					count--;
					break;
				}
			}
		}
		if(count <= 0)
			return true;
		return false;
	}

	/* CELL ASYNC EVENT */

	public event CellEvent OnCellLoaded;
	public event CellEvent OnAllCameraCellsDepenLoaded;

	public void onCellLoaded(int cellID)
	{
		if(OnCellLoaded != null)
			OnCellLoaded(cellID);
		// OnCellLoaded fires for every finished cell, but the all-loaded event fires only once all
		// nine cells are in NodesLoaded, and it carries the id of the last cell to finish.
		for(int i = 0; i < cellMap.Length; i++)
		{
			if(cellMap[i].curState != BMCell.State.NodesLoaded)
				return;
		}
		if(OnAllCameraCellsDepenLoaded != null)
			OnAllCameraCellsDepenLoaded(cellID);
	}

	private void updateCellMap(int camCellID)
	{
		cellMap[6].id = camCellID + CellOffset.NW;
		cellMap[7].id = camCellID + CellOffset.N;
		cellMap[8].id = camCellID + CellOffset.NE;
		cellMap[3].id = camCellID + CellOffset.W;
		cellMap[4].id = camCellID;
		cellMap[5].id = camCellID + CellOffset.E;
		cellMap[0].id = camCellID + CellOffset.SW;
		cellMap[1].id = camCellID + CellOffset.S;
		cellMap[2].id = camCellID + CellOffset.SE;
	}

	/// <summary>
	/// Maps a grid index to its id offset from the camera sector, matching the layout that the
	/// first updateCellMap overload writes; for example, index 7 gives +row width (north).
	/// </summary>
	int indxToIdOffset(int indx)
	{
		var res = 0;
		switch (indx)
		{ 
		case 0: res = CellOffset.SW; break;
		case 1: res = CellOffset.S;	break;
		case 2: res = CellOffset.SE; break;
		case 3: res = CellOffset.W;	break;
		case 4: res = 0;	break;
		case 5: res = CellOffset.E;	break;
		case 6: res = CellOffset.NW; break;
		case 7: res = CellOffset.N;	break;
		case 8: res = CellOffset.NE; break;
			}
		return res;
	}

	private void updateCellMap(int indx, int camCellID)
	{
		//while the default set up, this cell is the one centered in the camera.
		cellMap[indx].id = camCellID + indxToIdOffset(indx);
	}

	public void goingToBigMapTargetCell(Point cell)
	{
		bmRefreshState = State.GoToTargetBmCell;
		camTargetDestCell = cell;
	}

	public void reqNodesNow()
	{
		// In Normal state the sector comes from the camera's world position; while travelling it
		// comes from the target cell, so the target's sectors load before the camera gets there.
		if(bmRefreshState == State.Normal)
			prevSect = ((Vector2)camera.transform.position).worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		else
			prevSect = camTargetDestCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);//SECTOR 9x9
			
		enabled = true;
		updateCellStates();
		recycleAndRequest(prevSect);
	}

	private bool updateCellStates()
	{
		// Consumes the scroll deltas that update accumulated and resets them to zero. For each
		// axis it marks the cells leaving the window as ReqNewNodes, then rotates the grid once
		// per step, so the marked cells end up on the side being entered.
		int newScrollRight = scrollRight, newScrollTop = scrollTop;
		scrollRight = 0; scrollTop = 0;
		bool isScrolling = newScrollRight != 0 || newScrollTop != 0;
		// Vertical scrolling is applied only when the horizontal jump is under 3 sectors; a jump
		// of 3 or more already marks every cell.
		bool isInside3HorzSquareRange = newScrollRight < 3 && newScrollRight > -3;
		if(newScrollRight > 0)
		{
			newScrollRight = newScrollRight > 3 ? 3 : newScrollRight;
			var prevScroll = newScrollRight;
			// Example with scrollRight = 1: only index 0 runs, marking 6, 3 and 0 (the west
			// column). Then swapOneCol(-1) rotates each row left, so those cells become the east
			// column.
			while(newScrollRight-- > 0)
			{
				var c2 = cellMap[6 + newScrollRight];
				var c1 = cellMap[3 + newScrollRight];
				var c0 = cellMap[0 + newScrollRight];
				c2.curState = c1.curState = c0.curState = BMCell.State.ReqNewNodes;
			}
			while(prevScroll-- > 0)
			{
				swapOneCol(-1);
			}
		}
		else
		{
			// A zero scrollRight also lands here, and then both loops run zero times.
			newScrollRight = newScrollRight < -3 ? -3 : newScrollRight;
			var prevScroll = newScrollRight;
			while(newScrollRight++ < 0)
			{
				var c0 = cellMap[8 + newScrollRight];
				var c1 = cellMap[5 + newScrollRight];
				var c2 = cellMap[2 + newScrollRight];
				c0.curState = c1.curState = c2.curState = BMCell.State.ReqNewNodes;
			}
			while(prevScroll++ < 0)
			{
				swapOneCol(1);
			}
		}
		if(isInside3HorzSquareRange)
		{
			if(newScrollTop > 0)
			{
				newScrollTop = newScrollTop > 3 ? 3 : newScrollTop;
				var prevScroll = newScrollTop;
				// With scrollTop = 1, row 0 (south) is marked, and swapOneRow(-1) then moves it to
				// the north row.
				while(newScrollTop-- > 0)
				{
					var i = newScrollTop * 3;
					var c0 = cellMap[0 + i];
					var c1 = cellMap[1 + i];
					var c2 = cellMap[2 + i];
					c2.curState = c1.curState = c0.curState = BMCell.State.ReqNewNodes;
				}
				while(prevScroll-- > 0)
				{
					swapOneRow(-1);
				}
			}
			else
			{
				newScrollTop = newScrollTop < -3 ? -3 : newScrollTop;
				var prevScroll = newScrollTop;
				while(newScrollTop++ < 0)
				{
					var i = newScrollTop * 3;
					var c0 = cellMap[6 + i];
					var c1 = cellMap[7 + i];
					var c2 = cellMap[8 + i];
					c2.curState = c1.curState = c0.curState = BMCell.State.ReqNewNodes;
				}
				while(prevScroll++ < 0)
				{
					swapOneRow(1);
				}
			}
		}
		return isScrolling;
	}

	private void recycleAndRequest(Point camCenterCell)
	{
		int[] recycleIdsTmp = new int[9];
		int[] reqTmp = new int[9];

		int ii = 0;
		int jj = 0;
		int camCellID = Constants.BIG_MAP_SECTOR_GRID_SPACE.cellToIndx(camCenterCell);
		for(int i = 0; i < cellMap.Length; i++)
		{
			var cm = cellMap[i];

			// Only cells left as ReqNewNodes are touched. The old id goes to the recycle list
			// before the cell is given the id for its slot relative to the new camera sector.
			if(cm.curState == BMCell.State.ReqNewNodes)
			{
				recycleIdsTmp[ii++] = cm.id;
				updateCellMap(i, camCellID);

				bool src = false;
				this.prevReq.TryGetValue(cellMap[i].id, out src);
				// The cell still gets its new id and stays ReqNewNodes, but no new request is sent
				// for it.
				if(src)//already requested
					continue;

				reqTmp[jj++] = cellMap[i].id;
				this.prevReq[cellMap[i].id] = true;
			}
		}

		string[] req = new string[jj];
		for (int i = 0; i < jj; i++)
		{
			req[i] = reqTmp[i].ToString();
		}

		// Old ids are recycled in the graph only after every affected cell has its new id; ii may
		// be fewer than 9, so only that prefix of the array is used.
		BigMap.Instance.getGraph().recycleNodesInCellIDs(recycleIdsTmp, ii);

		if(clientAReq != null
		   && !clientAReq.isDone())
			clientAReq.cancel();

		try
		{
			SimpleJSON.JSONArray arr = new SimpleJSON.JSONArray();
			for (int j = 0; j < jj; j++)
			{
				arr.Add(reqTmp[j].ToString());
			}
			// The new sector ids go to the server as a JSON array of strings; the reply comes back
			// through reqDone.
			GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.GetBigMapCellState, arr.ToString());
		}
		catch (System.Exception e)
		{
			Debug.Log(e);
		}
	}

	public void reqDone(SimpleJSON.JSONArray cellsArr)
	{
		for (int j = 0; j < cellsArr.Count; j++)
		{
			var cidi = cellsArr[j]["i"].AsInt;
			var cellNode = cellsArr[j];

			//Remove it from the prev requested for the cache
			this.prevReq.Remove(cidi);

		  	for(int i = 0; i < cellMap.Length; i++)
			{
				if(cellMap[i].id == cidi)
				{
					// A returned id that matches no cell in the window is dropped without notice.
					cellMap[i].load(cellNode);
					break;
				}
			}
		}
	}

	public void reqDone(GarnoVik.Game.ClientAction cAction)
	{
		if(cAction.success())
		{
			// The reply's "c" array holds one entry per sector, each with its id under "i".
			var cellsArr = cAction.getResponse()["c"].AsArray;
			for (int j = 0; j < cellsArr.Count; j++)
			{
				var cidi = cellsArr[j]["i"].AsInt;
				var cellNode = cellsArr[j];

				bool found = false;
				for(int i = 0; i < cellMap.Length; i++)
				{
					if(cellMap[i].id == cidi)
					{
						cellMap[i].load(cellNode);
						found = true;
						break;
					}
				}
				if(!found)
					Debug.LogError("cell ID not found in cellMap");
			}
		}
	}

	public void update(float dt, Point camCenterCell)
	{
		// While travelling to a target, sector changes follow the target cell instead of the
		// camera.
		var camCell = (bmRefreshState == State.Normal) ? camCenterCell
			: this.camTargetDestCell;

		Point newSect = camCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);//SECTOR 9x9
		// Sector deltas are added into the scroll fields before reqNodesNow, so updateCellStates
		// sees how far the window moved. prevSect is then set to the new sector.
		if(prevSect.x != newSect.x || prevSect.y != newSect.y)
		{
			scrollRight += newSect.x - prevSect.x;
			scrollTop += newSect.y - prevSect.y;
			reqNodesNow();
			prevSect.set(newSect.x, newSect.y);
		}
		// Each call advances every cell that is still loading, so a cell's nodes are spread across
		// frames.
		for(int i = 0; i < cellMap.Length;i++)
		{
			if(cellMap[i].curState == BMCell.State.LoadingNewNodes)
				cellMap[i].update();
		}
		if(bmRefreshState == State.GoToTargetBmCell)
		{
			if(count-- < 0)
				count = 60;
			var xd = camTargetDestCell.x - camCenterCell.x;
			var yd = camTargetDestCell.y - camCenterCell.y;
			xd = xd < 0 ? -xd : xd;
			yd = yd < 0 ? -yd : yd;

			// Travel ends once the camera is within one cell of the target on both axes; sector
			// tracking then follows the camera again.
			if(xd <= 1 && yd <= 1)
			{
				bmRefreshState = State.Normal;
			}
		}
	}

	private void swapOneRow(int nrows)
	{
		BMCell[] tmp = new BMCell[3];
		if(nrows< 0)
		{
			tmp[0] = cellMap[0];
			cellMap[0] = cellMap[3];
			cellMap[3] = cellMap[6];
			cellMap[6] = tmp[0];

			tmp[1] = cellMap[1];
			cellMap[1] = cellMap[4];
			cellMap[4] = cellMap[7];
			cellMap[7] = tmp[1];

			tmp[2] = cellMap[2];
			cellMap[2] = cellMap[5];
			cellMap[5] = cellMap[8];
			cellMap[8] = tmp[2];
		}
		else
		{
			tmp[0] = cellMap[6];
			cellMap[6] = cellMap[3];
			cellMap[3] = cellMap[0];
			cellMap[0] = tmp[0];
			
			tmp[1] = cellMap[7];
			cellMap[7] = cellMap[4];
			cellMap[4] = cellMap[1];
			cellMap[1] = tmp[1];
			
			tmp[2] = cellMap[8];
			cellMap[8] = cellMap[5];
			cellMap[5] = cellMap[2];
			cellMap[2] = tmp[2];
		}
	}

	private void swapCols(int cols)
	{
		throw new UnityException("THIS FUNC doesnt work fine");
	}

	private void swapOneCol(int cols)
	{
		BMCell[] tmp = new BMCell[3];
		// With a negative cols each row shifts west and its west cell wraps to the east. With a
		// positive value the east cell wraps to the west.
		if(cols < 0)
		{
			tmp[0] = cellMap[0];
			cellMap[0] = cellMap[1];
			cellMap[1] = cellMap[2];
			cellMap[2] = tmp[0];
			
			tmp[1] = cellMap[3];
			cellMap[3] = cellMap[4];
			cellMap[4] = cellMap[5];
			cellMap[5] = tmp[1];
			
			tmp[2] = cellMap[6];
			cellMap[6] = cellMap[7];
			cellMap[7] = cellMap[8];
			cellMap[8] = tmp[2];
		}
		else
		{
			tmp[0] = cellMap[2];
			cellMap[2] = cellMap[1];
			cellMap[1] = cellMap[0];
			cellMap[0] = tmp[0];
			
			tmp[1] = cellMap[5];
			cellMap[5] = cellMap[4];
			cellMap[4] = cellMap[3];
			cellMap[3] = tmp[1];
			
			tmp[2] = cellMap[8];
			cellMap[8] = cellMap[7];
			cellMap[7] = cellMap[6];
			cellMap[6] = tmp[2];
		}
	}

	public void printArr()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine(cellMap[6].id + "\t" + cellMap[7].id + "\t" + cellMap[8].id);
		sb.AppendLine(cellMap[3].id + "\t" + cellMap[4].id + "\t" + cellMap[5].id);
		sb.AppendLine(cellMap[0].id + "\t" + cellMap[1].id + "\t" + cellMap[2].id);
		Debug.Log(sb.ToString());
	}

	public void setEnabled(bool enabled)
	{
		this.enabled = enabled;
	}

	public void setDisableRefreshSec(float sec)
	{
		setEnabled(false);
		disabledSec = sec;
	}

	public void onClose()
	{
		// Every cell is marked ReqNewNodes and its nodes are recycled, so the next request refills
		// all nine slots.
		int[] indxs = new int[9];

		for (int i = 0; i < cellMap.Length; i++)
		{
			indxs[i] = cellMap[i].id; 
			cellMap[i].curState = BMCell.State.ReqNewNodes;
		}
		bigMap.getGraph().recycleNodesInCellIDs(indxs, indxs.Length);
		enabled = false;
		bmRefreshState = State.Normal;
		// An impossible sector makes the next update see a sector change and reload the window.
		prevSect.x = -100; prevSect.y = -100;
		prevReq.Clear();
	}

	public BMCell[] getCellMap()
	{
		return cellMap;
	}

	public class BMCell
	{
		const short LOAD_NODES_PER_FRAME_COUNT = 10;
		public int id;
		public State curState;
		public JSONNode cellN;
		public int curIndx;
		public BigMapRefresh bmRefresh;
		public int nodesCount;
		public BMCell(BigMapRefresh bmRefresh)
		{
			this.bmRefresh = bmRefresh;
		}

		public void update()
		{
			// Example with nodesCount = 25: the calls cover nodes 0-9, 10-19, then 5 nodes
			// (20-24), and the cell is marked loaded. When nodesCount is a multiple of 10, or 0,
			// one extra call loads 0 nodes before the cell is marked loaded.
			var load10Nodes = curIndx + LOAD_NODES_PER_FRAME_COUNT <= nodesCount;
			var numLoads = load10Nodes ? LOAD_NODES_PER_FRAME_COUNT : nodesCount - curIndx;
			JSONManager.Instance.loadBigMapNodes(cellN, curIndx, numLoads);
			curIndx += numLoads;
			if(!load10Nodes)//Its the last one between 0-10
			{
				curState = State.NodesLoaded;
				bmRefresh.onCellLoaded(id);
			}
		}

		public void load(JSONNode cellN)
		{
			this.cellN = cellN;
			this.curState = State.LoadingNewNodes;
			curIndx = 0;
			// The cell's nodes are read from the "n" array of its JSON entry; loading restarts
			// from index 0.
			nodesCount = cellN["n"].Count;
		}
		
		public enum State:byte{Nothing, ReqNewNodes, LoadingNewNodes, NodesLoaded}
	}

	private enum State
	{
		Normal,
		GoToTargetBmCell
	}
}
