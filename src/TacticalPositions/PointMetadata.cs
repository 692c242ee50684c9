using UnityEngine;

/**
 * A PointMetadata has information about a specific point.
 * 1) What is the Index of the Point if ordered in ascending order from bottom to top, left to right
 *		PointIndex(1) - in (0,0) for a gridspace1, where (0,0) refers to the lower left corner
 *					  - in (15,15) for the sub cell matrix (20,20) that belongs to a building of height 4
 * 1) A PointMetadata has PointID which is a integer value which represents which sides of a Rectangle the index belongs to.
 *	This Point information is particularly useful to know no point is being calculated twice
 *	We also know that Point Edges ( 4 corners ) do belong to 2 Rectangle Sides
 *
 *	Facts:
 *	1) every rectangle has 4 edges
 *	2) we know the PointIndex
 *	3) we know width and height of the rectangle ( target building)
 *	4) we know width and height of the attacker entity ( in order to see wheter a point is valid ).
 *	5) we know the attack range ( 1 for close attack )
 */
public class PointMetadata
{
    public byte pointID;
    public int normalizedIndx;
    public Side side;

    public PointMetadata(byte pointID, int pointIndx, Side side)
    {
        this.pointID = pointID;
        this.normalizedIndx = pointIndx;
        this.side = side;
    }
}
