/*
 * Shows one pooled map tile: it keeps its map cell, moves to that cell's world position, and shows
 * the sprite for the tile ID read from the file grid, wrapping cells beyond the file's size.
 */
using UnityEngine;

public class BigMapTile : MonoBehaviour
{
	private Transform myTransform;
	private int lastTileID = -1;
	private Grid bigMapFileGrid;
	private SpriteRenderer spRenderer;
	public int cx;
	public int cy;
	
	public BigMapTile()
	{
		
	}
	
	void Awake()
	{
		myTransform = transform;
		spRenderer = GetComponent<SpriteRenderer>();
		
	}
	
	

	public bool init(Grid bigMapFileGrid)
	{
		
		this.bigMapFileGrid = bigMapFileGrid;
		
		return true;
	}
	

	
	public void setAndUpdate(int x, int y)
	{
		cx = x;
		cy = y;
		myTransform.setPosition(GridExtensions.gridSpaceToWorldSpace(x,y,Constants.BIG_MAP_GRID_SPACE));
		
		// Negative cells clamp to 0 and larger ones wrap; with 50 columns, cell x 120 reads column
		// 20.
		x = (Mathf.Max(0, x) % bigMapFileGrid.nCols);
		y = (Mathf.Max(0, y) % bigMapFileGrid.nRows);
		int tileID =  bigMapFileGrid.getValue(x,y);
		
		// The sprite is only looked up again when the ID differs from the last one shown.
		if(tileID != lastTileID)
		{
			lastTileID = tileID;
			spRenderer.sprite = SpriteCache.Instance.spriteFrameByName(tileID.ToString("000"), "FullAtlas/Big_Map");
			spRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(cx, cy);
		}
	}
	

}
