/*
 * Pairs tile scrolling with node scrolling and sizes both from the camera. The constructor loads
 * the tile grid, computes one square window size from the camera at maximum zoom-out, and builds
 * both scrollers with it. setupTilesOnCamera lays tiles out around the current camera and opens
 * the node scroller. Only after that does update pass the camera cell to both each frame, until
 * onClose.
 */
using UnityEngine;

public class BigMapScroll 
{
	private BigMapTileScroll tileScroll;
	private BigMapNodeScroll nodeScroll;
	private bool tilesSetup;
		
	public BigMapScroll(BigMapRefresh bigMapRefresh)
	{
		Grid bigMapGrid = new BigMapTilesLoader().loadBigMapFile();
		
		Vector2 endPoint = new Vector2();
		int numTiles = getNumTilesToCoverTheCameraAndStartingPos(ref endPoint);
		
		tileScroll = new BigMapTileScroll(bigMapGrid,numTiles ,numTiles,Camera.main.transform);
		nodeScroll = new BigMapNodeScroll(numTiles, numTiles,Camera.main.transform);
		
		
	}
	
	/// <summary>
	/// Does nothing before setupTilesOnCamera has run, or after onClose.
	/// </summary>
	public void update(Point camCenterCell)
	{
		if(tilesSetup)
		{
			
			tileScroll.updateTilesInMap(camCenterCell);
			nodeScroll.update(camCenterCell);
		}
	}
	
	public void setupTilesOnCamera(BigMapRefresh bmRefresh )
	{
		Vector2 endPoint = new Vector2();
		// Only the start point is used here; the window size was fixed in the constructor.
		getNumTilesToCoverTheCameraAndStartingPos(ref endPoint);
		tileScroll.setupTilesOnCamera(endPoint);
		nodeScroll.open();
		tilesSetup = true;
	}
	
	public void onClose()
	{
		tilesSetup = false;
	}
	
	public int getTileId(int bigMapX, int bigMapY)
	{
		return tileScroll.getTileId(bigMapX, bigMapY);
	}
	
	/// <summary>
	/// Casts a diagonal from the top-left of the max zoom-out view and intersects it with a
	/// horizontal and a vertical line through the camera. The first hit, returned through
	/// intersectionPos, is the tile layout start. The distance between the hits divided by half a
	/// tile's diagonal, rounded up, plus 3 gives the tiles per side; a distance of 10 with tSize 2
	/// gives 8.
	/// </summary>
	int getNumTilesToCoverTheCameraAndStartingPos(ref Vector2 intersectionPos)
	{
		
		Vector2 intersectionPos_2 = new Vector2();
		
		float heightScreenWorld = Constants.BIG_MAP_MAX_ZOOM_OUT;
		float widthScreenWorld = Constants.BIG_MAP_MAX_ZOOM_OUT* Screen.width/Screen.height;
		Transform cameraT = Camera.main.transform;
		
		//Define the top-left point of the screen in world position
		Vector2 lineIni = cameraT.getPosition() + new Vector2(-widthScreenWorld,heightScreenWorld);
		Vector2 lineEnd = lineIni - new Vector2(Constants.BIG_MAP_GRID_SPACE.tileSizeX*100,
		                                        Constants.BIG_MAP_GRID_SPACE.tileSizeY*100);
		
		//Define the middle point of the screen
		Vector2 middle = cameraT.getPosition();
		Vector2 middle_1 = middle - new Vector2(100,0);
		Vector2 middle_2 = middle + new Vector2(0,100);

		Vector2 upperRightCorner = lineIni + 
			new Vector2(Constants.BIG_MAP_GRID_SPACE.tileSizeX*100,Constants.BIG_MAP_GRID_SPACE.tileSizeY*100);
		
		float tmp = 0.0f;
		//Do the intersection
		Geometry.lineIntersection2D(lineIni, lineEnd, middle, middle_1,ref tmp,ref intersectionPos );
		Geometry.lineIntersection2D(lineIni, upperRightCorner, middle, middle_2, ref tmp, ref intersectionPos_2);
			//Get the distance between the 1-intersection and 2-intersection 
		float tSize = (new Vector2(Constants.BIG_MAP_GRID_SPACE.tileSizeX/2,Constants.BIG_MAP_GRID_SPACE.tileSizeY/2)).magnitude;

		float aux =(intersectionPos_2 - intersectionPos).magnitude;
		
		
		return Mathf.CeilToInt(aux/tSize )+3;
		
	}
	
	public BigMapNodeScroll getBigMapNodeScroll()
	{
		return nodeScroll;
	}
}
