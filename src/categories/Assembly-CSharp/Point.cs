/*
 * An integer grid cell with value equality, vector arithmetic, distances, and a test of which side
 * of one sized rectangle another lies on.
 */
using UnityEngine;

public struct Point
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public void set(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public int distSq(Point other)
    {
        int dx = other.x - x;
        int dy = other.y - y;
        return dx * dx + dy * dy;
    }

    public int dist(Point other)
    {
        // Truncates toward zero: from (0,0) to (2,3) is the square root of 13, about 3.6, returned
        // as 3.
        return (int)Mathf.Sqrt(distSq(other));
    }

    /// <summary>
    /// Both rectangles are a lower-left cell plus a size, with exclusive far edges. Only a
    /// rectangle clear on both axes gets a corner side. One that overlaps on both axes gives
    /// all_sides.
    /// </summary>
    public Side isAtSideOfOther(int width, int height, Point other, int otherWidth, int otherHeight)
    {
        bool left = x + width <= other.x;
        bool right = x >= other.x + otherWidth;
        bool bottom = y + height <= other.y;
        bool top = y >= other.y + otherHeight;

        if (bottom)
        {
            if (left) return Side.bottom_left_side;
            if (right) return Side.bottom_right_side;
            return Side.bottom_side;
        }
        if (top)
        {
            if (left) return Side.top_left_side;
            if (right) return Side.top_right_side;
            return Side.top_side;
        }
        if (left) return Side.left_side;
        if (right) return Side.right_side;
        return Side.all_sides;
    }

    public static Point operator +(Point a, Point b)
    {
        return new Point(a.x + b.x, a.y + b.y);
    }

    public static Point operator -(Point a, Point b)
    {
        return new Point(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(Point a, Point b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Point a, Point b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is Point && this == (Point)obj;
    }

    public override int GetHashCode()
    {
        return (x * 397) ^ y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
