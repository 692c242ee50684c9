/*
 * Keeps node representations in the graph in step with the camera. It works on a window of
 * scrollSizeX by scrollSizeY cells offset from the camera's centre cell, and maps the window's
 * four corners to sector indices to know which sectors must be loaded. After open, update waits
 * until the refresh reports the corner sectors loaded, then represents every cell in the window.
 * From then on, each change of centre cell creates representations along the entering edge and
 * removes them along the leaving edge. If the window crosses into sectors not yet loaded, it falls
 * back to a full redraw, which the refresh's all-cells-loaded event also triggers.
 */
using UnityEngine;


public class BigMapNodeScroll
{
	private Transform cameraT;
	private Point lastCamCenterCell;
	private BigMapSparseGraph graph;
	private BigMap bigMap;
	private int scrollSizeX;
	private int scrollSizeY;
	/// <summary>
	/// When set, update does nothing but wait for the corner sectors to load, then draws the whole
	/// window.
	/// </summary>
	private bool needToRepresentFull;
	/// <summary>
	/// Sector indices of the window corners, ordered left-bottom, right-bottom, right-top,
	/// left-top.
	/// </summary>
	private int[] cellsOnCamera;
	
	private bool areCellsOnCamLoaded;
	
	public BigMapNodeScroll( int tileScrollX, int tileScrollY, Transform cameraT)
	{
		this.scrollSizeX = tileScrollX;
		this.scrollSizeY = tileScrollY;
		this.cameraT =cameraT;
		bigMap = Singleton<BigMap>.Instance;
		graph = Singleton<BigMap>.Instance.getGraph();
		// Both subscriptions need BigMap's refresh to exist before this constructor runs.
		bigMap.getBigMapRefresh().OnAllCameraCellsDepenLoaded += representNodesOnCamera;
		bigMap.getBigMapRefresh().OnCellLoaded += onCellLoaded;
		cellsOnCamera = new int[4];
	}
	
	public void open()
	{
		needToRepresentFull = true;
		cellsOnCamera = getCellIdsDependenciesOnOpenBigMap();
	}
	
	private int[] getCellIdsDependenciesOnOpenBigMap()
	{
		return getCellIdsDependenciesOnOpenBigMap(cameraT.getPosition().worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE));
	}
	
	/// <summary>
	/// The window's bottom-left is the camera cell minus (scrollSizeX/2 - 2, scrollSizeY/2 - 1);
	/// with size 20 and camera cell (50,50) that is (42,41), and the other corners lie 20 cells
	/// away. Each corner is converted from map cells to sector cells and then to a sector index.
	/// </summary>
	private int[] getCellIdsDependenciesOnOpenBigMap(Point camCenterCell)
	{
		Point leftDownCell = camCenterCell 
							- new Point(scrollSizeX/2 - 2,scrollSizeY/2 -1);
		Point rightDownCell = leftDownCell + new Point(scrollSizeX,0);
		Point upRightCell = rightDownCell + new Point(0,scrollSizeY);
		Point upLeftCell = upRightCell + new Point(-scrollSizeX,0);
		
		int[] ret = new int[4];
		
		ret[0] = GridExtensions.gridSpaceToGridSpace(leftDownCell, 
			Constants.BIG_MAP_GRID_SPACE, 
			Constants.BIG_MAP_SECTOR_GRID_SPACE).cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		
		ret[1] = GridExtensions.gridSpaceToGridSpace(rightDownCell, 
			Constants.BIG_MAP_GRID_SPACE, 
			Constants.BIG_MAP_SECTOR_GRID_SPACE).cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		
		ret[2] = GridExtensions.gridSpaceToGridSpace(upRightCell, 
			Constants.BIG_MAP_GRID_SPACE, 
			Constants.BIG_MAP_SECTOR_GRID_SPACE).cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		
		ret[3] = GridExtensions.gridSpaceToGridSpace(upLeftCell, 
			Constants.BIG_MAP_GRID_SPACE, 
			Constants.BIG_MAP_SECTOR_GRID_SPACE).cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		
		return ret;
		
	}
	
	/// <summary>
	/// Recomputes the corner sectors from the camera position and writes -1 over any corner that
	/// matches the loaded sector; the next update's corner comparison then sees a change there and
	/// re-checks loading.
	/// </summary>
	private void onCellLoaded(int cellID)
	{
		cellsOnCamera = getCellIdsDependenciesOnOpenBigMap();
		int cellsOnCamLeft = cellsOnCamera.Length;
		for(int i=0;i< cellsOnCamera.Length; i++)
		{
			if(cellsOnCamera[i] == cellID)
			{
				cellsOnCamera[i] = -1;
			}
			
			if(cellsOnCamera[i] == -1)
			{
				cellsOnCamLeft--;
			}
		}
		
	}

	
	/// <summary>
	/// Represents scrollSizeY+1 rows of scrollSizeX cells, starting at the window's bottom-left;
	/// the parameter only matches the refresh event and is ignored.
	/// </summary>
	private void representNodesOnCamera(int unused)
	{
		Point camCenterCell = cameraT.getPosition().worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
		Point leftDownCell = camCenterCell 
							- new Point(scrollSizeX/2 - 2,scrollSizeY/2 -1);

		Point cellTmp = leftDownCell;
		for(int j=0; j<scrollSizeY+1; j++)
		{
			cellTmp.set(leftDownCell.x, leftDownCell.y+j);
			for(int i=0; i <scrollSizeX; i++)
			{
				cellTmp.set(leftDownCell.x + i,cellTmp.y);
				represent(cellTmp, true);
			}
		}
	}
	
	public void update(Point camCenterCell)
	{
		// In full mode, corners are recomputed from the given cell every frame, and nothing is
		// drawn until all four sectors are loaded.
		if(needToRepresentFull)
		{
			cellsOnCamera = getCellIdsDependenciesOnOpenBigMap(camCenterCell);
			areCellsOnCamLoaded = bigMap.getBigMapRefresh().areTheseCellsLoaded(cellsOnCamera);
			if(areCellsOnCamLoaded)
			{
				needToRepresentFull = false;
				// Recording the centre here makes the later edge updates measure from the window
				// that was just drawn.
				lastCamCenterCell = camCenterCell;
				representNodesOnCamera(-1);
			}
			return;
		}
		
		int diffX = camCenterCell.x - lastCamCenterCell.x;
		int diffY = camCenterCell.y - lastCamCenterCell.y;
		if(diffX == 0 && diffY == 0) return;
		lastCamCenterCell = camCenterCell;
		
		int[] cellDep = getCellIdsDependenciesOnOpenBigMap(camCenterCell);
		bool oldCellsStillOnCam = false;
		// Becomes true as soon as any corner falls in a different sector than before.
		for(int i=0; i<cellDep.Length && !oldCellsStillOnCam; i++)
		{
			oldCellsStillOnCam = (cellDep[i] != cellsOnCamera[i]);
		}
		cellsOnCamera = cellDep;
		

		// If those sectors are not all loaded, it goes back to full mode instead of drawing edges
		// over unloaded data.
		if(oldCellsStillOnCam)
		{
			areCellsOnCamLoaded = bigMap.getBigMapRefresh().areTheseCellsLoaded(cellsOnCamera);
			if(!areCellsOnCamLoaded)
			{
				needToRepresentFull = true;
				return;
			}
		}	
		
		int leftCurrFrontierX = 0;
		int rightCurrFrontierX = 0;
		int bottomCurrFrontierY = 0;
		int topCurrFrontierY = 0;
				
		int diffXAbs = diffX;
		int diffYAbs = diffY;
		
		bool disappearingX = (diffX < 0);
		bool disappearingY = (diffY < 0);
		
		// When moving right, both frontiers come from the new centre; with size 20 and centre x
		// 60, leftCurrFrontierX is 51 (the leaving column) and rightCurrFrontierX is 71 (the
		// entering one).
		if(diffX > 0)//right, bottom-right, top-right.
		{
			leftCurrFrontierX =  camCenterCell.x - scrollSizeX/2 +2 - 1;
			rightCurrFrontierX =  camCenterCell.x +  scrollSizeX/2 + 1;
		}
		else //left, bottom-left, top-left.
		{
			leftCurrFrontierX =  camCenterCell.x + scrollSizeX/2 +1 + 1;
			rightCurrFrontierX =  camCenterCell.x - scrollSizeX/2 + 2;
			diffXAbs = -diffX;
		}
		
		if(diffY > 0) //top, top-left, top-right.
		{
			bottomCurrFrontierY = camCenterCell.y - scrollSizeY/2 +1-1;
			topCurrFrontierY =  camCenterCell.y + scrollSizeY/2;
			
		}
		else //bottom, bottom-left, bottom-right.
		{
			
			bottomCurrFrontierY =  camCenterCell.y + scrollSizeY/2 +1;
			topCurrFrontierY =  camCenterCell.y -scrollSizeY/2 +1;
			diffYAbs = -diffY;
		}
		

		int currX;
		int currY;
		Point cellTmp;
		cellTmp = new Point();
		// Runs one pass per column crossed, offset back from each frontier by the remaining count;
		// a jump of 2 to the right handles frontier-1 and then the frontier itself, so no column
		// is skipped.
		while(diffXAbs-- > 0)
		{
			for(int i=0; i< scrollSizeY;i++)
			{
				currY =  camCenterCell.y -(scrollSizeY/2)+ i+1;
				cellTmp.set((disappearingX)? rightCurrFrontierX + diffXAbs : rightCurrFrontierX - diffXAbs, currY);
				represent(cellTmp, true);
				cellTmp.set((disappearingX)? leftCurrFrontierX + diffXAbs : leftCurrFrontierX - diffXAbs, currY);
				represent(cellTmp, false);
			}
			
		}
		// Rows are handled like columns, with the entering row represented and the leaving row
		// removed.
		while(diffYAbs-- > 0)
		{
			for(int i=0;i<scrollSizeX;i++)
			{
				currX = camCenterCell.x - (scrollSizeX/2) +i+2;
				cellTmp.set(currX,(disappearingY)?  topCurrFrontierY + diffYAbs : topCurrFrontierY - diffYAbs);
				represent(cellTmp, true);
				cellTmp.set(currX,(disappearingY)? bottomCurrFrontierY + diffYAbs : bottomCurrFrontierY - diffYAbs);
				represent(cellTmp, false);
			}
		}
		
	}
	
	/// <summary>
	/// true creates the representation at the cell; false removes it.
	/// </summary>
	private void represent(Point cell, bool represent)
	{
		if(represent)
		{
			graph.createRepresentation(cell);
		}
		else
		{
			graph.removeRepresentation(cell);
		}
	}
	
	public int[] getCellsOnCam()
	{
		return cellsOnCamera;
	}
	
	/// <summary>
	/// Lets other code force the next update into full mode.
	/// </summary>
	public void setNeedToRepaintFull(bool needToRepainFull)
	{
		this.needToRepresentFull = needToRepainFull;
	}
}
