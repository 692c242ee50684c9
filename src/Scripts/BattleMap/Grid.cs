/*
 * A fixed-size grid of ints stored row by row in one array, where cell (x,y) is at index
 * y*nCols+x; for example (2,1) with 5 columns is index 7. getValue and setValue expect cells
 * inside the grid, which callers check with isInside.
 */
using UnityEngine;

public class Grid
{
    public int nCols;
    public int nRows;
    protected int[] values;

    public Grid(int nCols, int nRows)
    {
        this.nCols = nCols;
        this.nRows = nRows;
        values = new int[nCols * nRows];
    }

    public int getValue(int x, int y)
    {
        return values[y * nCols + x];
    }

    public void setValue(int x, int y, int value)
    {
        values[y * nCols + x] = value;
    }

    public bool isInside(int x, int y)
    {
        return x >= 0 && x < nCols && y >= 0 && y < nRows;
    }

    public void clear()
    {
        System.Array.Clear(values, 0, values.Length);
    }
}
