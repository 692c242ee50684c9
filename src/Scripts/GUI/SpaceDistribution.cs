using UnityEngine;

/// <summary>
/// Spreads a number of elements evenly over the space between two corners: element indx of count sits at the centre
/// of its equal slot. The slots follow each other along x where alongX is 1 and along y where alongY is 1; on an
/// axis with 0 every element keeps the middle of the space.
/// </summary>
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
        float slot = (indx + 0.5f) / count;
        float x = Mathf.Lerp(_bottomLeft.x, _topRight.x, alongX == 1 ? slot : 0.5f);
        float y = Mathf.Lerp(_bottomLeft.y, _topRight.y, alongY == 1 ? slot : 0.5f);
        return new Vector2(x, y);
    }
}
