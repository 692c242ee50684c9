using UnityEngine;

/// <summary>
/// The cells a map entity takes on the battle map, from its lower left cell to its top right one.
/// </summary>
public class EntityLocalArea
{
	public Point lowerLeft;
	public Point topRight;

	public static EntityLocalArea create(BattleMapGameEntity entity)
	{
		Point totalSize = entity.getCommonModel().getTotalSize();
		EntityLocalArea area = new EntityLocalArea();
		area.lowerLeft = entity.cell;
		area.topRight = entity.cell + totalSize - new Point(1, 1);
		return area;
	}

	/// <summary>
	/// A cell out of the village: in the first columns of the map, before the area where buildings go.
	/// </summary>
	public static Point getOutsideCell()
	{
		LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
		return new Point(Random.Range(0, limit.minX), Random.Range(limit.minY, limit.maxY));
	}
}
