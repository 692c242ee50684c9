/*
 * Describes one isometric grid: where cell (0,0) sits in world space, the tile size for world
 * conversions, and the column and row counts for flat indices.
 */
using UnityEngine;

// Isometric: cell (0,0) is the leftmost, its centre the left point; columns (x) go down-right, rows (y) up-right.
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

    /// <summary>
    /// Row-major indexing: in a 10-column grid, cell (3,2) is index 23.
    /// </summary>
    public int cellToIndx(Point cell)
    {
        return cell.y * numCols + cell.x;
    }
}
