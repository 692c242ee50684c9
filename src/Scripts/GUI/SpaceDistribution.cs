/*
 * Spreads count items evenly inside a rectangle.
 */
using UnityEngine;

public class SpaceDistribution
{
    private Vector2 _bottomLeft;
    private Vector2 _topRight;

    public SpaceDistribution(Vector2 bottomLeft, Vector2 topRight)
    {
        _bottomLeft = bottomLeft;
        _topRight = topRight;
    }

    public Vector2 getPos(int alongX, int alongY, int indx, int count)
    {
        // Each item gets the centre of its slot; for example, index 1 of 4 gives 0.375. An axis
        // whose flag is not 1 keeps every item at that axis's midpoint.
        float slot = (indx + 0.5f) / count;
        float x = Mathf.Lerp(_bottomLeft.x, _topRight.x, alongX == 1 ? slot : 0.5f);
        float y = Mathf.Lerp(_bottomLeft.y, _topRight.y, alongY == 1 ? slot : 0.5f);
        return new Vector2(x, y);
    }
}
