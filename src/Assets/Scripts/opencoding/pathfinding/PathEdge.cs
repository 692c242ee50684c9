using UnityEngine;

/// <summary>
/// A step of a path: from a cell to the next one, with the world positions of their centres.
/// </summary>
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
