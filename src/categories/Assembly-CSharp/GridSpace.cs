using UnityEngine;

/// <summary>
/// An isometric grid laid on the world. The cell (0,0) is the leftmost one and its centre is the left point;
/// the columns (x) go down-right and the rows (y) go up-right, half a tile each way per cell.
/// The lower left point is the lower left corner of the box that holds the whole grid.
/// </summary>
public class GridSpace
{
    public TID tid;
    public float leftX;
    public float leftY;
    public float lowerLeftX;
    public float lowerLeftY;
    public float tileSizeX;
    public float tileSizeY;
    public int numCols;
    public int numRows;

    public GridSpace(TID tid, float leftX, float leftY, float lowerLeftX, float lowerLeftY, float tileSizeX, float tileSizeY, int tilesPerCol, int tilesPerRow)
    {
        this.tid = tid;
        this.leftX = leftX;
        this.leftY = leftY;
        this.lowerLeftX = lowerLeftX;
        this.lowerLeftY = lowerLeftY;
        this.tileSizeX = tileSizeX;
        this.tileSizeY = tileSizeY;
        this.numCols = tilesPerCol;
        this.numRows = tilesPerRow;
    }

    public int cellToIndx(Point cell)
    {
        return cell.y * numCols + cell.x;
    }
}
