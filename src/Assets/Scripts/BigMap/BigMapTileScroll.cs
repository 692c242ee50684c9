/*
 * Scrolls a fixed square pool of tile objects under the camera by recycling rows and columns
 * instead of creating tiles. The pool is a scrollWidth by scrollHeight array in row-major order.
 * setupTilesOnCamera lays it out from a start point and resets four indices that mark the leftmost
 * and rightmost columns and the bottom and top rows. For each cell the camera moves,
 * updateTilesInMap moves the trailing column or row to the far side and rotates those indices, so
 * the array acts as a ring buffer in both directions.
 */
using UnityEngine;

public class BigMapTileScroll 
{
	private int scrollWidth=75;
	private int scrollHeight=75;
	private const int LEFT_OFFSET_FROM_CENTER_LEFT_CAMERA_X = -1;
	private const int LEFT_OFFSET_FROM_CENTER_LEFT_CAMERA_Y = -2;
	private BigMapTile[] bigMapTiles;
	private Point lastCameraCenterCell;
	/// <summary>
	/// Left and right are column offsets within a row; bottom and top are offsets of a row's first
	/// element, in multiples of the width.
	/// </summary>
	private int mostLeftIndx;
	private int mostRightIndx;
	private int mostBottomIndx;
	private int mostTopIndx;
	
	private Transform cameraT;
	private Grid bigMapTileFileGrid;
	
	public BigMapTileScroll(Grid bigMapFileGrid, int gridWidth, int gridHeight, Transform cameraT)
	{
		this.bigMapTileFileGrid = bigMapFileGrid;
		this.scrollHeight = gridHeight;
		this.scrollWidth = gridWidth;
		this.cameraT = cameraT;

		// Every tile is parented under BigMap's SwapActive/BigMapTiles child.
		Transform bigMapTilesPivot = Singleton<BigMap>.Instance.transform.Find("SwapActive/BigMapTiles");
		GameObject proto = Resources.Load("items/big_map/big_map_tiles/BigMapTile") as GameObject;;
		bigMapTiles = new BigMapTile[scrollWidth*scrollHeight];
		
		for(int i=0; i<bigMapTiles.Length;i ++)
		{
			bigMapTiles[i] = GameObject.Instantiate(proto).GetComponent<BigMapTile>();
			
			bigMapTiles[i].init(bigMapFileGrid);
			Transform tileT = bigMapTiles[i].transform;
			tileT.parent = bigMapTilesPivot;
		}
	}
	
	public void setupTilesOnCamera(Vector2 startPoint)
	{

		Point centerCell = startPoint.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
		centerCell.x += LEFT_OFFSET_FROM_CENTER_LEFT_CAMERA_X;
		centerCell.y += LEFT_OFFSET_FROM_CENTER_LEFT_CAMERA_Y;
		
		for(int i=0; i<scrollHeight;i ++)
		{
			for(int j=0; j<scrollWidth; j++)
			{
				int bmIndx = i*scrollWidth + j;
				bigMapTiles[bmIndx].setAndUpdate(centerCell.x + j, centerCell.y + i) ;
			}
			
		}
		
		mostLeftIndx = 0;
		mostRightIndx = scrollWidth-1;
		mostBottomIndx = 0;
		// Start of the last row; with 8x8 that is 56.
		mostTopIndx = (scrollHeight )*(scrollHeight) - (scrollHeight);
		
		lastCameraCenterCell = ((Vector2)cameraT.position).worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
	}
	
	
	public void updateTilesInMap(Point cameraCenterCell)
	{
		
		int diffX = cameraCenterCell.x - lastCameraCenterCell.x;
		int diffY = cameraCenterCell.y - lastCameraCenterCell.y;

		if(diffX == 0 && diffY == 0) return;
		lastCameraCenterCell = cameraCenterCell;
		
	
		if(diffX !=0)
		{		

			int abs_diff = (diffX >0)?diffX:-diffX;
			
			int newCellCol = 0;
			while(abs_diff-- >0)
			{
				
				
				// Moving right, the new column is one past the rightmost tile's column; moving
				// left, it is one before the leftmost tile's.
				if(diffX > 0)
					newCellCol = bigMapTiles[mostRightIndx].cx + 1;
				else
					newCellCol = bigMapTiles[mostLeftIndx].cx - 1;
				
					
				// Reaching column 0 or numCols ends the horizontal shift.
				if(newCellCol == 0 || newCellCol == Constants.BIG_MAP_GRID_SPACE.numCols)
				{

					Debug.Log("EndcellX = "+newCellCol);
					break;
				}
				
				// Reuses the leftmost column when moving right, or the rightmost when moving left;
				// each of its tiles keeps its row and takes the new column.
				for(int i=0; i <scrollHeight; i++)
				{
					if(diffX > 0)
					{
						int indx = mostLeftIndx + i*scrollWidth;
						bigMapTiles[indx].setAndUpdate(newCellCol, bigMapTiles[indx].cy);
					}
					else
					{
						int indx = mostRightIndx + i*scrollWidth;
						bigMapTiles[indx].setAndUpdate(newCellCol, bigMapTiles[indx].cy);
					}
				}
				
				// Both indices advance and wrap; with width 8, left 0 and right 7 become 1 and 0
				// after a right step, so the column just reused at index 0 is now the rightmost.
				if(diffX > 0)
				{
					mostLeftIndx = mostLeftIndx + 1;
					mostRightIndx = mostRightIndx + 1;
					if(mostLeftIndx == scrollWidth)
					{
	 					mostLeftIndx= 0;
					}
					if(mostRightIndx == scrollWidth)
					{
	 					mostRightIndx= 0;
					}
				}
				else
				{
					mostLeftIndx = mostLeftIndx - 1;
					mostRightIndx = mostRightIndx - 1;
					if(mostLeftIndx == -1)
					{
						mostLeftIndx= scrollWidth-1;
					}
					if(mostRightIndx == -1)
					{
						mostRightIndx= scrollWidth-1;
					}
				}

			}
			

		}
		



		if(diffY != 0 )
		{
			int abs_diff = (diffY >0)?diffY:-diffY;
			
			int newCellRow = 0;
			while(abs_diff-- >0)
			{

				if(diffY > 0)
					newCellRow = bigMapTiles[mostTopIndx].cy + 1;
				else
					newCellRow = bigMapTiles[mostBottomIndx].cy - 1;

				// Reaching row 0 or numRows returns at once.
				if(newCellRow == 0 || newCellRow == Constants.BIG_MAP_GRID_SPACE.numRows )
				{

					Debug.Log("EndcellY = "+newCellRow);
					return;
				}
				
				// The bottom row moves above the top one, or the top row below the bottom one.
				for(int i=0; i < scrollWidth; i++)
				{
					if(diffY > 0)
					{
						int indx = i + mostBottomIndx;
						bigMapTiles[indx ].setAndUpdate(bigMapTiles[indx ].cx, newCellRow);
					}
					else
					{
						int indx = i + mostTopIndx;
						bigMapTiles[indx].setAndUpdate(bigMapTiles[indx ].cx, newCellRow);
					}
				}
				
				// Row offsets step by a whole row and wrap at the array end; with 8x8, bottom 0
				// and top 56 become 8 and 0 after an upward step.
				if(diffY > 0)
				{
					mostTopIndx += scrollHeight;
					mostBottomIndx += scrollHeight;
					if(mostTopIndx == scrollHeight*scrollHeight)
					{
						mostTopIndx= 0;
					}
					if(mostBottomIndx == scrollHeight*scrollHeight)
					{
						mostBottomIndx= 0;
					}
				}
				else
				{
					mostBottomIndx -= scrollHeight;
					mostTopIndx -= scrollHeight;
					if(mostBottomIndx == -scrollHeight)
					{
						mostBottomIndx= scrollHeight*scrollHeight - scrollHeight;
					}
					if(mostTopIndx == -scrollHeight)
					{
						mostTopIndx= scrollHeight*scrollHeight - scrollHeight;
					}
				}
			}


		}
		
	}
	
	public int getTileId(int bigMapX, int bigMapY)
	{
		// Wraps map coordinates into the file grid by modulo, so the file's pattern repeats across
		// the map.
		return bigMapTileFileGrid.getValue(bigMapX % bigMapTileFileGrid.nCols, bigMapY % bigMapTileFileGrid.nRows);
	}
	

	
}
