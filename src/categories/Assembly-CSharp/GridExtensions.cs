/*
 * Converts between cell coordinates, row-major indices and world positions on an isometric grid.
 * It also lists the cells around a target where an owner of a given size can stand, each cell
 * being the owner's lower-left position. getNeighboursOf walks the ring of cells just touching the
 * target, and getEllipseOf the outline of the cells within a range of it. Both give each cell its
 * side of the target, a side-bit ID and its grid index. areCellsObstructed tests a whole footprint
 * against a NavGrid.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GridExtensions
{
    public static Vector2 gridSpaceToWorldSpace(this Point cell, GridSpace gridSpace)
    {
        return gridSpaceToWorldSpace(cell.x, cell.y, gridSpace);
    }

    public static Vector2 gridSpaceToWorldSpace(int x, int y, GridSpace gridSpace)
    {
        // One column moves half a tile right and half down, and one row moves half right and half
        // up. With tile 2x1, cell (1,1) gives (leftX + 2, leftY).
        return new Vector2(gridSpace.leftX + (x + y) * gridSpace.tileSizeX / 2,
            gridSpace.leftY + (y - x) * gridSpace.tileSizeY / 2);
    }

    public static Point worldSpaceToGridSpace(this Vector2 pos, GridSpace gridSpace)
    {
        // Inverts the projection. In half tiles u = x + y and v = y - x, so x = (u - v)/2 and y =
        // (u + v)/2, rounded to the nearest cell. For the position above, u is 2 and v is 0,
        // giving (1,1) back.
        float u = (pos.x - gridSpace.leftX) / (gridSpace.tileSizeX / 2);
        float v = (pos.y - gridSpace.leftY) / (gridSpace.tileSizeY / 2);
        return new Point(Mathf.FloorToInt((u - v) / 2 + 0.5f), Mathf.FloorToInt((u + v) / 2 + 0.5f));
    }

    public static Point gridSpaceToGridSpace(this Point cell, GridSpace from, GridSpace to)
    {
        return gridSpaceToWorldSpace(cell, from).worldSpaceToGridSpace(to);
    }

    public static Point gridSpaceToGridSpace(int x, int y, GridSpace from, GridSpace to)
    {
        return gridSpaceToWorldSpace(x, y, from).worldSpaceToGridSpace(to);
    }

    public static int cellToIndx(this Point cell, GridSpace gridSpace)
    {
        return gridSpace.cellToIndx(cell);
    }

    public static Point indxToCell(this int indx, GridSpace gridSpace)
    {
        return indx.indxToCell(gridSpace.numCols);
    }

    public static Point indxToCell(this int indx, int width)
    {
        return new Point(indx % width, indx / width);
    }

    public static void indxToCell(ref Point cell, int indx, GridSpace gridSpace)
    {
        cell.set(indx % gridSpace.numCols, indx / gridSpace.numCols);
    }

    public static bool validCell(this int x, int y, int numCols, int numRows)
    {
        return x >= 0 && x < numCols && y >= 0 && y < numRows;
    }

    public static void fixCellGivenSizeAndPos(Grid grid, ref Point cell, int height, int width)
    {
        // Clamps so a footprint of the given size starting at the cell stays inside the grid. With
        // 10 columns and width 3, x = 9 becomes 7.
        cell.set(Mathf.Clamp(cell.x, 0, grid.nCols - width), Mathf.Clamp(cell.y, 0, grid.nRows - height));
    }

    public static bool validSpawnCell(int x, int y, int numCols, int numRows)
    {
        return validCell(x, y, numCols, numRows) && y >= Constants.LIMIT_LEFT_SPAWN_UNIT_PER_ROW;
    }

    // the cells where the owner touches the target, counter clockwise from the lower left corner, the left side last;
    // includeCorners keeps the diagonal cells, sides (Side bits) the sides to keep
    public static List<PointMetadata> getNeighboursOf(Grid grid, Point lowerLeftCell, int targetWidth, int targetHeight,
        int ownerWidth, int ownerHeight, bool includeCorners, byte sides)
    {
        // For a 2x2 target at (10,10) and a 1x1 owner, left is 9, right 12, bottom 9 and top 12.
        // That gives 12 cells: (9,9) to (11,9), (12,9) to (12,11), (12,12) to (10,12), then (9,12)
        // to (9,10).
        int left = lowerLeftCell.x - ownerWidth;
        int right = lowerLeftCell.x + targetWidth;
        int bottom = lowerLeftCell.y - ownerHeight;
        int top = lowerLeftCell.y + targetHeight;

        List<Point> cells = new List<Point>();
        // Left-side cells below the target's lowest row come first, going down. They only exist
        // when the owner is taller than 1; a 2-tall owner adds (left, lowerLeftCell.y - 1).
        for (int y = lowerLeftCell.y - 1; y > bottom; y--)
            cells.Add(new Point(left, y));
        for (int x = left; x < right; x++)
            cells.Add(new Point(x, bottom));
        for (int y = bottom; y < top; y++)
            cells.Add(new Point(right, y));
        for (int x = right; x > left; x--)
            cells.Add(new Point(x, top));
        for (int y = top; y >= lowerLeftCell.y; y--)
            cells.Add(new Point(left, y));

        List<PointMetadata> pMTDs = new List<PointMetadata>(cells.Count);
        for (int i = 0; i < cells.Count; i++)
        {
            Side side = cells[i].isAtSideOfOther(ownerWidth, ownerHeight, lowerLeftCell, targetWidth, targetHeight);
            byte pointID = sideToPointID(side);
            // Corner cells touch the target only diagonally and are dropped unless includeCorners
            // is set. A corner's ID holds both of its side bits, so it passes the sides filter if
            // either side is asked for.
            if (!includeCorners && !isMainSide(side))
                continue;
            if ((pointID & sides) == 0)
                continue;
            pMTDs.Add(new PointMetadata(pointID, cells[i].y * grid.nCols + cells[i].x, side));
        }
        return pMTDs;
    }

    // ordered as getNeighboursOf
    public static List<PointMetadata> getEllipseOf(Grid grid, Point lowerLeftCell, int targetWidth, int targetHeight,
        int ownerWidth, int ownerHeight, int range)
    {
        int tx = lowerLeftCell.x;
        int ty = lowerLeftCell.y;
        List<Point> cells = new List<Point>();
        // The scan box reaches one cell beyond the range on every side, so the outermost in-range
        // cells are visited.
        for (int y = ty - ownerHeight - range - 1; y <= ty + targetHeight + range + 1; y++)
        {
            for (int x = tx - ownerWidth - range - 1; x <= tx + targetWidth + range + 1; x++)
            {
                bool overlaps = x + ownerWidth > tx && x < tx + targetWidth && y + ownerHeight > ty && y < ty + targetHeight;
                if (overlaps || !insideRange(x, y, ownerWidth, ownerHeight, lowerLeftCell, targetWidth, targetHeight, range))
                    continue;

                // Keeps only boundary cells: in range, but with at least one of the four
                // neighbours out of range. The result is an outline, not a filled area.
                if (!insideRange(x + 1, y, ownerWidth, ownerHeight, lowerLeftCell, targetWidth, targetHeight, range)
                    || !insideRange(x - 1, y, ownerWidth, ownerHeight, lowerLeftCell, targetWidth, targetHeight, range)
                    || !insideRange(x, y + 1, ownerWidth, ownerHeight, lowerLeftCell, targetWidth, targetHeight, range)
                    || !insideRange(x, y - 1, ownerWidth, ownerHeight, lowerLeftCell, targetWidth, targetHeight, range))
                {
                    cells.Add(new Point(x, y));
                }
            }
        }

        //Counter clockwise from the left (angle -PI), then the lower half of the left side goes to the end
        float centerX = tx + targetWidth / 2f - ownerWidth / 2f;
        float centerY = ty + targetHeight / 2f - ownerHeight / 2f;
        cells.Sort((a, b) => Mathf.Atan2(a.y - centerY, a.x - centerX).CompareTo(Mathf.Atan2(b.y - centerY, b.x - centerX)));

        List<PointMetadata> pMTDs = new List<PointMetadata>(cells.Count);
        int firstIndx = 0;
        // Skips the left-side cells at the start of the sorted list, so they are placed at the
        // end. If every cell is left-side, firstIndx reaches Count and the order is unchanged.
        while (firstIndx < cells.Count
            && cells[firstIndx].isAtSideOfOther(ownerWidth, ownerHeight, lowerLeftCell, targetWidth, targetHeight) == Side.left_side)
        {
            firstIndx++;
        }

        for (int i = 0; i < cells.Count; i++)
        {
            Point cell = cells[(firstIndx + i) % cells.Count];
            Side side = cell.isAtSideOfOther(ownerWidth, ownerHeight, lowerLeftCell, targetWidth, targetHeight);
            pMTDs.Add(new PointMetadata(sideToPointID(side), cell.y * grid.nCols + cell.x, side));
        }
        return pMTDs;
    }

    public static bool areCellsObstructed(Grid grid, int x, int y, int width, int height, TID tidAvoiding)
    {
        // The cast throws unless grid is a NavGrid. Cells outside the grid count as obstructed, so
        // a footprint hanging off an edge is refused.
        NavGrid navGrid = (NavGrid)grid;
        for (int j = y; j < y + height; j++)
        {
            for (int i = x; i < x + width; i++)
            {
                if (!navGrid.isInside(i, j) || navGrid.isCellObstructed(i, j, (int)tidAvoiding))
                    return true;
            }
        }
        return false;
    }

    private static bool insideRange(int x, int y, int ownerWidth, int ownerHeight, Point target, int targetWidth, int targetHeight, int range)
    {
        return TileUtils.insideRangeEllipse(x, y, ownerWidth, ownerHeight, target.x, target.y, targetWidth, targetHeight, range, Comparation.lessOrEqual);
    }

    private static bool isMainSide(Side side)
    {
        return side == Side.left_side || side == Side.right_side || side == Side.top_side || side == Side.bottom_side;
    }

    private static byte sideToPointID(Side side)
    {
        switch (side)
        {
            case Side.bottom_left_side:
                return (byte)(Side.bottom_side | Side.left_side);
            case Side.bottom_right_side:
                return (byte)(Side.bottom_side | Side.right_side);
            case Side.top_right_side:
                return (byte)(Side.top_side | Side.right_side);
            case Side.top_left_side:
                return (byte)(Side.top_side | Side.left_side);
            default:
                return (byte)side;
        }
    }
}
