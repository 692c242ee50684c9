/*
 * Holds the draw order values used on the big map and the names of two item layers.
 */
using UnityEngine;

public static class RenderLayerConstants
{
    public const string ItemsLayerName = "Items";
    public const string ItemsGUILayerName = "ItemsGUI";
    /// <summary>
    /// The different render order for elmenents on the big map. Big number will be rendered first.
    /// </summary>
    public enum BigMapOrder
    {
        /// <summary>
        /// Node decorations use 1 to 12 and movable items use 500 to 502, which leaves a wide gap
        /// between the two groups.
        /// </summary>
        RingSprite = 1,
        MovableRing = 2,
        NodeSprite = 3,
        ShieldSprite = 4,
        FireSprite = 5,
        OnlineSprite = 6,
        LevelSprite = 7,
        LevelNum = 8,
        QuestBadge = 9,
        TileNum = 10,
        NodeName = 11,
        NextAvaliableTime = 12,
        MovableElements = 500,
        MovableTime = 501,
        MovableName = 502
    }
    /// <summary>
    /// Base values rising from ground at 10 to army at 400; the enum's 500-range values sit above
    /// all of them.
    /// </summary>
    public const int BIG_MAP_ORDER_ARMY_FROM = 400;
    public const int BIG_MAP_ORDER_KART_FROM = 190;
    public const int BIG_MAP_ORDER_NODE_LEVEL_FROM = 110;
    public const int BIG_MAP_ORDER_NODE_FROM = 100;
    public const int BIG_MAP_ORDER_CIRCLE_FROM = 80;
    public const int BIG_MAP_ORDER_STEPS_FROM = 75;
    public const int BIG_MAP_ORDER_GROUND_FROM = 10;
}
