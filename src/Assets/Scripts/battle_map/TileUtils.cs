using System.Collections.Generic;
using UnityEngine;

public static class TileUtils
{
	/// <summary>
	/// Sorting order of what stands on the cell: the lower a cell is on the screen, the bigger its order.
	/// </summary>
	public static int calculateLayerSortingOrder(int x, int y)
	{
		return x - y;
	}

	/// <summary>
	/// Sorting order of what stands on the cell of a grid of numCols columns, from 1 up.
	/// </summary>
	public static int calculateLayerSortingOrder(Point cell, int numCols)
	{
		return calculateLayerSortingOrder(cell.x, cell.y) + numCols;
	}

	/// <summary>
	/// Is the cell (cx, cy) in the group of cells from (gx, gy) to (gx + width, gy + height), both included.
	/// </summary>
	public static bool cellInCellGroupEqual(int cx, int cy, int gx, int gy, int width, int height)
	{
		return cx >= gx && cx <= gx + width && cy >= gy && cy <= gy + height;
	}

	/// <summary>
	/// Do the group of cells from (ax, ay) to (ax + aWidth, ay + aHeight) and the group from (bx, by) to
	/// (bx + bWidth, by + bHeight), both included, share a cell.
	/// </summary>
	public static bool cellGroupInCellGroupEqual(int ax, int ay, int aWidth, int aHeight, int bx, int by, int bWidth, int bHeight)
	{
		return ax <= bx + bWidth && bx <= ax + aWidth && ay <= by + bHeight && by <= ay + aHeight;
	}

	/// <summary>
	/// Is the target (lower left cell (tx, ty), tWidth x tHeight cells) inside the range of the owner (lower left cell
	/// (cx, cy), width x height cells). The range is counted in tiles from the owner's border to the target's border:
	/// an ellipse around the owner's centre, with half axes range + (width + tWidth) / 2 and range + (height + tHeight) / 2.
	/// </summary>
	public static bool insideRangeEllipse(int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight, int range, Comparation comparation)
	{
		float dx = (tx + tWidth / 2f) - (cx + width / 2f);
		float dy = (ty + tHeight / 2f) - (cy + height / 2f);
		float a = range + (width + tWidth) / 2f;
		float b = range + (height + tHeight) / 2f;
		float value = (dx * dx) / (a * a) + (dy * dy) / (b * b);

		switch (comparation)
		{
			case Comparation.equal:
				return value == 1f;
			default:
				return value <= 1f;
		}
	}

	public static bool insideRangeEllipse(Point cell, int width, int height, Point cellOther, int widthOther, int heightOther, int range, Comparation comparation)
	{
		return insideRangeEllipse(cell.x, cell.y, width, height, cellOther.x, cellOther.y, widthOther, heightOther, range, comparation);
	}

	public static Point getRandEmptyCell(NavGrid navGrid, Point lower, Point upper)
	{
		List<Point> empty = new List<Point>();
		for (int x = lower.x; x <= upper.x; x++)
			for (int y = lower.y; y <= upper.y; y++)
				if (navGrid.isInside(x, y) && navGrid.getValue(x, y) == (int)TID.TID_NONE)
					empty.Add(new Point(x, y));
		return empty.Count == 0 ? lower : empty[Random.Range(0, empty.Count)];
	}
}
