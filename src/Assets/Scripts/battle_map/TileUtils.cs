/*
 * Static grid helpers for the battle map: a sprite sorting order taken from a cell, overlap tests
 * between cells and rectangles of cells with inclusive edges, an elliptical range test between two
 * rectangular footprints, and a random pick of an empty nav-grid cell inside a box.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TileUtils
{
	public static int calculateLayerSortingOrder(int x, int y)
	{
		// The order rises with x and falls with y, so (3,5) gives -2 and (5,3) gives 2.
		return x - y;
	}

	public static int calculateLayerSortingOrder(Point cell, int numCols)
	{
		// Adding numCols shifts the result up by the column count, so with 160 the cell (0,159)
		// gets order 1.
		return calculateLayerSortingOrder(cell.x, cell.y) + numCols;
	}

	public static bool cellInCellGroupEqual(int cx, int cy, int gx, int gy, int width, int height)
	{
		// Both ends are inclusive, so the group spans width+1 columns: with gx 4 and width 2, cx
		// from 4 to 6 passes.
		return cx >= gx && cx <= gx + width && cy >= gy && cy <= gy + height;
	}

	public static bool cellGroupInCellGroupEqual(int ax, int ay, int aWidth, int aHeight, int bx, int by, int bWidth, int bHeight)
	{
		// The edges are inclusive here too, so two rectangles that only touch along an edge count
		// as overlapping.
		return ax <= bx + bWidth && bx <= ax + aWidth && ay <= by + bHeight && by <= ay + aHeight;
	}

	// the range counts from the owner's border to the target's: an ellipse around the owner's centre
	public static bool insideRangeEllipse(int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight, int range, Comparation comparation)
	{
		// Centres are compared, and each semi-axis is the range plus half the summed sizes on that
		// axis. For a 1×1 owner and a 1×1 target with range 3, a = b = 4, so a target 4 cells to
		// the right gives value 1 and is in range.
		float dx = (tx + tWidth / 2f) - (cx + width / 2f);
		float dy = (ty + tHeight / 2f) - (cy + height / 2f);
		float a = range + (width + tWidth) / 2f;
		float b = range + (height + tHeight) / 2f;
		float value = (dx * dx) / (a * a) + (dy * dy) / (b * b);

		switch (comparation)
		{
			case Comparation.equal:
				// Exact float equality, so this case holds only for a target sitting right on the
				// ellipse border.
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
		// When no cell in the box is empty, lower is returned as it is, so the caller still gets a
		// cell but that cell may be occupied.
		return empty.Count == 0 ? lower : empty[Random.Range(0, empty.Count)];
	}
}
