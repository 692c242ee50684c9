/*
 * Geometry and level helpers for big-map nodes: world-space distance and direction between grid
 * points, a scaled grid distance, and a node level offset from a player level with a floor of 1.
 */
using UnityEngine;

public static class BigMapNodeExtensions
{

    public static float distance(this Point origin, Point dest, float valueDone = 1.0f)
    {
        Vector2 originInWorldSpace = origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        Vector2 destInWorldSpace = dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);

        // valueDone scales the straight-line world distance; for example, 0.5 gives half the way.
        return (destInWorldSpace - originInWorldSpace).magnitude * valueDone;
    }

    public static Vector2 dir(this Point origin, Point dest)
    {
        Vector2 originInWorldSpace = origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        Vector2 destInWorldSpace = dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        // Identical points give a zero vector, as Unity's normalized returns for near-zero
        // vectors.
        return (destInWorldSpace - originInWorldSpace).normalized;
    }

    public static int tileDistancePoints(Point nodeID1Pos, Point nodeID2Pos, float valueDone = 1.0f)
    {
        // The int cast truncates toward zero; for example, 7.9 becomes 7.
        return (int)(nodeID1Pos.dist(nodeID2Pos) * valueDone);
    }

    public static int getNodePWL(int nodeDiffLevel, int playerLevel)
    {
        int playerBasesFullLevel = playerLevel + nodeDiffLevel;
        // The level is the player level plus the offset, floored at 1; for example, level 3 with
        // offset -5 gives 1.
        playerBasesFullLevel = Mathf.Max(1, playerBasesFullLevel);
        return playerBasesFullLevel;
    }
    public static int getNodePWL(int nodeDiffLevel)
    {
        // Same rule as the overload above, using the main player's current level.
        int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
        int playerBasesFullLevel = playerLevel + nodeDiffLevel;
        playerBasesFullLevel = Mathf.Max(1, playerBasesFullLevel);
        return playerBasesFullLevel;
    }
}
