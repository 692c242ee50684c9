/*
 * Reads the comma-separated tile file from Resources into a Grid of tile IDs, one text line per
 * row, and stores the row and column counts in Constants.
 */
using UnityEngine;

public class BigMapTilesLoader 
{
	
	
	public BigMapTilesLoader()
	{
		
	}
	
	public Grid loadBigMapFile()
	{
		string fileText = Resources.Load<TextAsset>("items/big_map/big_map_tiles/big_map_tiles").text;
		string[] lines= fileText.Split('\n');
		// The column count comes from the first line, and every row is read with that many values.
		int nCols = lines[0].Split(',').Length;
		int realLastLength = lines[lines.Length-1].Split(',').Length;
		bool lastRowIsNotComplete = realLastLength < 3; //Sometimes, the file has a blick line or line without the number of cells
		// A last line with fewer than 3 fields is left out of the row count; 40 lines ending in a
		// blank line give 39 rows.
		Constants.BIG_MAP_FILE_TILES_PER_ROW = lines.Length + ((lastRowIsNotComplete)?-1:0);
		Constants.BIG_MAP_FILE_TILES_PER_COL = nCols;

		Grid bigMapGrid = new Grid(Constants.BIG_MAP_FILE_TILES_PER_ROW, Constants.BIG_MAP_FILE_TILES_PER_COL);
		for(int i=0; i<Constants.BIG_MAP_FILE_TILES_PER_ROW; i++)
		{
			string[] cols = lines[i].Split(',');
			for(int j=0; j<Constants.BIG_MAP_FILE_TILES_PER_COL; j++)
			{
				int val = -1;
				// int.Parse throws on any field that is not a whole number; setValue takes the
				// column first, then the row.
				val = int.Parse(cols[j]);
				bigMapGrid.setValue(j, i, val);
			}
		}
		
		return bigMapGrid;
	}
}
