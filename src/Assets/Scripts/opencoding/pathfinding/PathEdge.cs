/*
 * One step of a path: keeps the source and destination cells and their world positions, converted
 * once through the grid space they belong to.
 */
using UnityEngine;

public class PathEdge
{
	public Point sourceCell;
	public Point destinationCell;
	public Vector2 source;
	public Vector2 destination;

	public PathEdge(Point sourceCell, Point destinationCell, GridSpace gridSpace)
	{
		this.sourceCell = sourceCell;
		this.destinationCell = destinationCell;
		source = sourceCell.gridSpaceToWorldSpace(gridSpace);
		destination = destinationCell.gridSpaceToWorldSpace(gridSpace);
	}
}
