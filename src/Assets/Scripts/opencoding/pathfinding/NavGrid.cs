/// <summary>
/// Nav grid of cell values, where TID_NONE marks an empty cell: areas can be filled with a value
/// and cleared back to empty, and movement tests tell whether a footprint of width by height cells
/// can stand at a cell given which kinds of cell the mover avoids.
/// </summary>
public class NavGrid : Grid
{
	public NavGrid(int nCols, int nRows) : base(nCols, nRows)
	{
	}

	public void setArea(int x, int y, int width, int height, int value)
	{
		// Fills the half-open box from x to x+width-1 and y to y+height-1, skipping cells outside
		// the grid.
		for (int j = y; j < y + height; j++)
		{
			for (int i = x; i < x + width; i++)
			{
				if (isInside(i, j))
				{
					setValue(i, j, value);
				}
			}
		}
	}

	public void clearArea(int x, int y, int width, int height, int value)
	{
		for (int j = y; j < y + height; j++)
		{
			for (int i = x; i < x + width; i++)
			{
				// Only cells that still hold this value are emptied, so cells that another value
				// took over in the meantime keep it.
				if (isInside(i, j) && getValue(i, j) == value)
				{
					setValue(i, j, (int)TID.TID_NONE);
				}
			}
		}
	}

	public bool isCellObstructed(int x, int y, int tidAvoiding)
	{
		TID value = (TID)getValue(x, y);
		// Empty cells and traps never obstruct, whatever is being avoided.
		if (value == TID.TID_NONE || value.isAnyTrap())
		{
			return false;
		}

		switch ((TID)tidAvoiding)
		{
			case TID.TID_NONE:
			case TID.ANY:
				// Avoiding TID_NONE or ANY means every cell that is not empty or a trap blocks.
				return true;
			case TID.ANY_BUT_WALL:
				return value != TID.TID_BUILDING_WALL;
			case TID.ANY_BUILDING:
				return value.isAnyBuilding();
			case TID.ANY_BUILDING_BUT_WALL:
				return value.isAnyBuilding() && value != TID.TID_BUILDING_WALL;
		}
		// Any other avoid value blocks only cells holding exactly that value.
		return (int)value == tidAvoiding;
	}

	/// <summary>
	/// The coordinates come y first; the footprint of height by width cells at (tx,ty) must lie
	/// inside the grid and have no obstructed cell.
	/// </summary>
	public bool canMoveToTargetCell(int cy, int cx, int ty, int tx, int height, int width, int tidImAvoiding)
	{
		for (int y = ty; y < ty + height; y++)
		{
			for (int x = tx; x < tx + width; x++)
			{
				if (!isInside(x, y))
				{
					return false;
				}

				// Cells inside the mover's current footprint at (cx,cy) are ignored, so a unit
				// stepping one cell does not block itself with the cells it already holds.
				bool ownCell = x >= cx && x < cx + width && y >= cy && y < cy + height;
				if (!ownCell && isCellObstructed(x, y, tidImAvoiding))
				{
					return false;
				}
			}
		}
		return true;
	}
}
