/// <summary>
/// The grid of the battle map that units move on: each cell holds the TID of what takes it (TID_NONE when free).
/// Traps take their cells but units walk over them.
/// </summary>
public class NavGrid : Grid
{
	public NavGrid(int nCols, int nRows) : base(nCols, nRows)
	{
	}

	/// <summary>
	/// Puts value in the width x height cells from (x, y).
	/// </summary>
	public void setArea(int x, int y, int width, int height, int value)
	{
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

	/// <summary>
	/// Frees the cells of the width x height area from (x, y) that still hold value.
	/// </summary>
	public void clearArea(int x, int y, int width, int height, int value)
	{
		for (int j = y; j < y + height; j++)
		{
			for (int i = x; i < x + width; i++)
			{
				if (isInside(i, j) && getValue(i, j) == value)
				{
					setValue(i, j, (int)TID.TID_NONE);
				}
			}
		}
	}

	/// <summary>
	/// Whether the cell holds something in the way of who avoids tidAvoiding: a TID, or a kind (ANY, ANY_BUT_WALL,
	/// ANY_BUILDING, ANY_BUILDING_BUT_WALL); TID_NONE avoids anything.
	/// </summary>
	public bool isCellObstructed(int x, int y, int tidAvoiding)
	{
		TID value = (TID)getValue(x, y);
		if (value == TID.TID_NONE || value.isAnyTrap())
		{
			return false;
		}

		switch ((TID)tidAvoiding)
		{
			case TID.TID_NONE:
			case TID.ANY:
				return true;
			case TID.ANY_BUT_WALL:
				return value != TID.TID_BUILDING_WALL;
			case TID.ANY_BUILDING:
				return value.isAnyBuilding();
			case TID.ANY_BUILDING_BUT_WALL:
				return value.isAnyBuilding() && value != TID.TID_BUILDING_WALL;
		}
		return (int)value == tidAvoiding;
	}

	/// <summary>
	/// Whether an entity of width x height cells at (cx, cy) can move to (tx, ty): the cells it would take
	/// that it does not take already are inside the grid and not obstructed.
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
