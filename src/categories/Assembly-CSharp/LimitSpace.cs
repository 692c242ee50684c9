/*
 * Holds the minimum and maximum x and y of a rectangular area, with no checks.
 */
using UnityEngine;

public class LimitSpace
{
    public int minX;
    public int minY;
    public int maxX;
    public int maxY;

    public LimitSpace(int minX, int minY, int maxX, int maxY)
    {
        this.minX = minX;
        this.minY = minY;
        this.maxX = maxX;
        this.maxY = maxY;
    }
}
