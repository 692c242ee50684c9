/*
 * Gives the inclusive cell bounds of a battle-map entity, and a random cell with x below the
 * building limit's minX and y in [minY, maxY).
 */
using UnityEngine;

public class EntityLocalArea
{
	public Point lowerLeft;
	public Point topRight;

	public static EntityLocalArea create(BattleMapGameEntity entity)
	{
		Point totalSize = entity.getCommonModel().getTotalSize();
		EntityLocalArea area = new EntityLocalArea();
		area.lowerLeft = entity.cell;
		// Inclusive corner: a 3x3 entity at (5,5) spans to (7,7).
		area.topRight = entity.cell + totalSize - new Point(1, 1);
		return area;
	}

	public static Point getOutsideCell()
	{
		LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
		return new Point(Random.Range(0, limit.minX), Random.Range(limit.minY, limit.maxY));
	}
}
