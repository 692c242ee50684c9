/*
 * Holds the shared frame rate and the geometry of the game's tile grids: the fine battle map, a
 * battle-map grid with tiles four times larger, the big world map and its sectors. Each grid is a
 * GridSpace built from a left point, a lower-left corner, a tile size and tile counts. LimitSpace
 * bounds for trees and buildings sit alongside them. Static fields initialize in textual order, so
 * a non-const static read by a later initializer must stay above it.
 */
using UnityEngine;

public static class Constants
{
    public const int FRAME_RATE = 60;
    #region BATTLE-MAP-CONSTANTS
    public const int SMALL_TILE_PER_BIG_TILE = 4;

    public const float BATTLE_MAP_TILE_SIZE_X = 0.275f;
    public const float BATTLE_MAP_TILE_SIZE_Y = 0.16375f;
    /// <summary>
    /// Half of each tile size: 0.275 / 2 = 0.1375 and 0.16375 / 2 = 0.081875.
    /// </summary>
    public const float HALF_TILE_SIZE_X = 0.1375f;
    public const float HALF_TILE_SIZE_Y = 0.081875f;
    /// <summary>
    /// Full tile diagonal: sqrt(0.275² + 0.16375²) ≈ 0.32006; HYPOTENUSE_TILE_SIZE below is half of
    /// it, about 0.16003.
    /// </summary>
    public const float TILE_SIZE_DIAGONAL = 0.32006f;
    public static float HYPOTENUSE_TILE_SIZE = Mathf.Sqrt(HALF_TILE_SIZE_X * HALF_TILE_SIZE_X + HALF_TILE_SIZE_Y * HALF_TILE_SIZE_Y);

    public const int BATTLE_MAP_TILES_PER_ROW = 180;
    public const int BATTLE_MAP_TILES_PER_COL = 160;

    public const int LIMIT_LEFT_BUILDING_PER_ROW = 28;
    public const int LIMIT_RIGHT_BUILDING_PER_ROW = 8;
    public const int LIMIT_LEFT_BUILDING_PER_COL = 8;
    public const int LIMIT_RIGHT_BUILDING_PER_COL = 8;

    public const int LIMIT_LEFT_SPAWN_UNIT_PER_ROW = 19;


    public const float BATTLE_MAP_LEFT_POINT_X = 0.0f;
    public const float BATTLE_MAP_LEFT_POINT_Y = 16.94f;

    public const float BATTLE_MAP_LOWER_LEFT_X = -0.1375f;
    /// <summary>
    /// Derived from the left point: X = 0 − 0.1375 (half a tile), Y = 16.94 − 160 × 0.16375 / 2 =
    /// 3.84.
    /// </summary>
    public const float BATTLE_MAP_LOWER_LEFT_Y = 3.840001f;

    public const int TILE_SPAWN_PROTECTION = 1;


    public static LimitSpace TREE_LIMIT_SPACE = new LimitSpace(0, 20, BATTLE_MAP_TILES_PER_COL, BATTLE_MAP_TILES_PER_ROW);
    /// <summary>
    /// These bounds repeat the LIMIT_*_BUILDING_* values: 8 and 28 at one end, 160 − 8 and 180 − 8
    /// at the other.
    /// </summary>
    public static LimitSpace BUILDING_LIMIT_SPACE = new LimitSpace(8, 28, BATTLE_MAP_TILES_PER_COL - 8, BATTLE_MAP_TILES_PER_ROW - 8);


    /// <summary>
    /// Tile counts are passed columns first, then rows.
    /// </summary>
    public static GridSpace BATTLE_MAP_GRID_SPACE = new GridSpace(
                TID.TID_BATTLE_MAP_GRID_SPACE,
                BATTLE_MAP_LEFT_POINT_X, BATTLE_MAP_LEFT_POINT_Y,
                BATTLE_MAP_LOWER_LEFT_X, BATTLE_MAP_LOWER_LEFT_Y,
                BATTLE_MAP_TILE_SIZE_X, BATTLE_MAP_TILE_SIZE_Y,
                BATTLE_MAP_TILES_PER_COL,
                BATTLE_MAP_TILES_PER_ROW
                );

    #endregion

    #region BATTLE-MAP-HRCHY-CONSTANTS
    /// <summary>
    /// Each tile here spans SMALL_TILE_PER_BIG_TILE fine tiles per axis: 0.275 × 4 = 1.1, 0.16375 ×
    /// 4 = 0.655, diagonal 4 × 0.32006, and 180 / 4 = 45, 160 / 4 = 40 tiles.
    /// </summary>
    public const float BATTLE_MAP_HRCHY_TILE_SIZE_X = 1.1f;
    public const float BATTLE_MAP_HRCHY_TILE_SIZE_Y = 0.655f;
    public const float BATTLE_MAP_HRCHY_SIZE_DIAGONAL = 1.28024f;
    public const int BATTLE_MAP_HRCHY_TILES_PER_ROW = 45;
    public const int BATTLE_MAP_HRCHY_TILES_PER_COL = 40;

    /// <summary>
    /// Shifted 1.5 fine tile widths right, so the shared lower-left still equals this X minus half
    /// a tile: 0.4125 − 0.55 = −0.1375, and 16.94 − 40 × 0.655 / 2 = 3.84.
    /// </summary>
    public const float BATTLE_MAP_LEFT_HRCHY_POINT_X = 0.41250002f;
    public const float BATTLE_MAP_LEFT_HRCHY_POINT_Y = 16.94f;

    public static GridSpace BATTLE_MAP_HRCHY_GRID_SPACE = new GridSpace(
                TID.TID_BATTLE_MAP_HRCHY_GRID_SPACE,
                BATTLE_MAP_LEFT_HRCHY_POINT_X, BATTLE_MAP_LEFT_HRCHY_POINT_Y,
                BATTLE_MAP_LOWER_LEFT_X, BATTLE_MAP_LOWER_LEFT_Y,
                BATTLE_MAP_HRCHY_TILE_SIZE_X, BATTLE_MAP_HRCHY_TILE_SIZE_Y,
                BATTLE_MAP_HRCHY_TILES_PER_COL,
                BATTLE_MAP_HRCHY_TILES_PER_ROW
                );
    #endregion



    #region BIG-MAP-CONSTANTS
    public const int BIG_MAP_TILES_PER_ROW = 1455;
    public const int BIG_MAP_TILES_PER_COL = 1455;

    /// <summary>
    /// Non-const statics that start at -1 and can be reassigned at run time.
    /// </summary>
    public static int BIG_MAP_FILE_TILES_PER_ROW = -1;
    public static int BIG_MAP_FILE_TILES_PER_COL = -1;


    public const int BIG_MAP_AREA_TILES_PER_COL = 37;
    public const int BIG_MAP_AREA_TILES_PER_ROW = 37;

    public static float BIG_MAP_MAX_ZOOM_OUT = 6.18f;

    /// <summary>
    /// Leaves a 15-tile margin on each side, matching the EXTRA_TILES constants: from 15 up to 1455
    /// − 15 = 1440.
    /// </summary>
    public static LimitSpace BIG_MAP_LIMIT_SPACE = new LimitSpace(15, 15, 1440, 1440);

    public const int BIG_MAP_EXTRA_TILES_PER_HOR_SIDE = 15;
    public const int BIG_MAP_EXTRA_TILES_PER_VER_SIDE = 15;

    public const float BIG_MAP_LEFT_POINT_X = 439.98004f;
    public const float BIG_MAP_LEFT_POINT_Y = 952.29724f;

    public const float BIG_MAP_TILE_SIZE_X = 2.1999002f;
    public const float BIG_MAP_TILE_SIZE_Y = 1.3098999f;

    /// <summary>
    /// Lower-left is computed here: X = 439.98004 − 2.1999002 / 2 ≈ 438.88, Y = 952.29724 − 1455 ×
    /// 1.3098999 / 2 ≈ −0.655.
    /// </summary>
    public static GridSpace BIG_MAP_GRID_SPACE = new GridSpace(
                TID.TID_BIG_MAP_GRID_SPACE,
                BIG_MAP_LEFT_POINT_X, BIG_MAP_LEFT_POINT_Y,
                BIG_MAP_LEFT_POINT_X - BIG_MAP_TILE_SIZE_X / 2, BIG_MAP_LEFT_POINT_Y - BIG_MAP_TILES_PER_COL * BIG_MAP_TILE_SIZE_Y / 2,
                BIG_MAP_TILE_SIZE_X, BIG_MAP_TILE_SIZE_Y,
                BIG_MAP_TILES_PER_COL, 
                BIG_MAP_TILES_PER_ROW)
    ;
    #endregion


    #region BIG-MAP-SECTOR-CONSTANTS

    /// <summary>
    /// A sector tile is 15 × 15 big-map tiles: 15 × 2.1999002 ≈ 32.9985 and 15 × 1.3098999 ≈
    /// 19.6485.
    /// </summary>
    public const float BIG_MAP_SECTOR_TILE_SIZE_X = 32.9985f;
    public const float BIG_MAP_SECTOR_TILE_SIZE_Y = 19.648499f;

    public const int BIG_MAP_SECTOR_NUM_BIG_TILES_COL = 15;
    public const int BIG_MAP_SECTOR_NUM_BIG_TILES_ROW = 15;
    /// <summary>
    /// 1455 / 15 = 97 sector tiles per axis, plus 2, gives 99. These must stay above
    /// BIG_MAP_SECTOR_GRID_SPACE, which reads them during static initialization.
    /// </summary>
    public static int BIG_MAP_SECTOR_TILES_PER_ROW = Mathf.CeilToInt(1455.0f / BIG_MAP_SECTOR_NUM_BIG_TILES_ROW) + 2;
    public static int BIG_MAP_SECTOR_TILES_PER_COL = Mathf.CeilToInt(1455.0f / BIG_MAP_SECTOR_NUM_BIG_TILES_COL) + 2;


    public const float BIG_MAP_SECTOR_LEFT_POINT_X = 422.38083f;
    public const float BIG_MAP_SECTOR_LEFT_POINT_Y = 952.29724f;

    public static GridSpace BIG_MAP_SECTOR_GRID_SPACE = new GridSpace(
        TID.TID_BIG_MAP_SECTOR_GRID_SPACE,
        BIG_MAP_SECTOR_LEFT_POINT_X, BIG_MAP_SECTOR_LEFT_POINT_Y,
        BIG_MAP_SECTOR_LEFT_POINT_X - BIG_MAP_SECTOR_TILE_SIZE_X / 2, BIG_MAP_SECTOR_LEFT_POINT_Y - BIG_MAP_SECTOR_TILES_PER_COL * BIG_MAP_SECTOR_TILE_SIZE_Y / 2,
        BIG_MAP_SECTOR_TILE_SIZE_X, BIG_MAP_SECTOR_TILE_SIZE_Y,
        BIG_MAP_SECTOR_TILES_PER_COL,
        BIG_MAP_SECTOR_TILES_PER_ROW);
    #endregion

    #region CONVERTION-CONSTANTS

    // number of tiles per one unity unit along each axis.
    public const float TILES_PER_UNITY_UNIT_X = 1f / Constants.BATTLE_MAP_TILE_SIZE_X;
    /// <summary>
    /// Roughly 3.636 tiles per unit on X and 6.107 on Y.
    /// </summary>
    public const float TILES_PER_UNITY_UNIT_Y = 1f / Constants.BATTLE_MAP_TILE_SIZE_Y;



    #endregion
    #region QUEST_GUY

    public const int QUEST_GUY_OFFSET_BMCELL_FROM_SECTOR_X = 9;
    public const int QUEST_GUY_OFFSET_BMCELL_FROM_SECTOR_Y = 7;
    public const int QUEST_GUY_QUEST_ROUND_COUNT = 3;
    #endregion


}
