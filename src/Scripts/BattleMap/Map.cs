/*
 * Holds the battle map's occupancy: a fine navGrid, a coarse hierarchical grid, a map from
 * hierarchical cells to buildings, and a spawn-protection counter grid. Entities block cells by
 * writing their TID into them, and unblocking a hierarchical cell clears it only if it still holds
 * that TID. Each building adds one to every hierarchical cell in its area plus a border of
 * TILE_SPAWN_PROTECTION. Overlapping protections therefore stack, and unblocking subtracts the
 * same amount. init must run before any other call, and onGameClose empties the contents but keeps
 * the grid sizes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map
{
    public NavGrid navGrid;
    public NavGrid hrchyNavGrid;
    /// <summary>
    /// An entry is added only for buildings on block, and removed only if it still points at the
    /// unblocking building.
    /// </summary>
    public Dictionary<Point, Building> hrchCellToBuilding;

    private BattleMap _battleMap;
    // buildings (and extra protection areas) that protect each hierarchical cell from spawns
    private Grid _spawnProtection;

    public Map(BattleMap battleMap)
    {
        _battleMap = battleMap;
    }

    public void init()
    {
        GridSpace gs = Constants.BATTLE_MAP_GRID_SPACE;
        GridSpace hrchyGs = Constants.BATTLE_MAP_HRCHY_GRID_SPACE;

        navGrid = new NavGrid(gs.numCols, gs.numRows);
        hrchyNavGrid = new NavGrid(hrchyGs.numCols, hrchyGs.numRows);
        _spawnProtection = new Grid(hrchyGs.numCols, hrchyGs.numRows);
        hrchCellToBuilding = new Dictionary<Point, Building>();
    }

    public void onGameClose()
    {
        navGrid.clear();
        hrchyNavGrid.clear();
        _spawnProtection.clear();
        hrchCellToBuilding.Clear();
    }

    #region block / unblock
    // the nav cells of the collision area, centred in the model's area; with hrchy (not for traps) also the
    // hierarchical cells, which a building protects from spawns with their neighbours
    public void blockFromCenter(BattleMapGameEntity entity, bool hrchy)
    {
        blockOrUnblockFromCenter(entity, hrchy, true);
    }

    public void unblockFromCenter(BattleMapGameEntity entity, bool hrchy)
    {
        blockOrUnblockFromCenter(entity, hrchy, false);
    }

    private void blockOrUnblockFromCenter(BattleMapGameEntity entity, bool hrchy, bool block)
    {
        TID tid = entity.getCommonModel().getTID();
        Point pivot = entity.calculateAndGetCollisionPivot();
        if (block)
        {
            // The nav area starts at the collision pivot and uses the collision size, not the
            // model's total size.
            navGrid.setArea(pivot.x, pivot.y, entity.cellsCollW, entity.cellsCollH, (int)tid);
        }
        else
        {
            navGrid.clearArea(pivot.x, pivot.y, entity.cellsCollW, entity.cellsCollH, (int)tid);
        }

        // Traps never touch the hierarchical grid, the building map or spawn protection.
        if (hrchy && !tid.isAnyTrap())
        {
            Point lower = new Point();
            Point upper = new Point();
            getHrchyArea(entity, ref lower, ref upper);
            Building building = entity as Building;

            for (int y = lower.y; y <= upper.y; y++)
            {
                for (int x = lower.x; x <= upper.x; x++)
                {
                    // The area, and later its protection border, may run past the map edge; those
                    // cells are skipped.
                    if (!hrchyNavGrid.isInside(x, y))
                    {
                        continue;
                    }
                    Point hrchCell = new Point(x, y);
                    Building buildingAtCell;
                    if (block)
                    {
                        // When areas overlap, the last blocker's TID overwrites the cell.
                        hrchyNavGrid.setValue(x, y, (int)tid);
                        if (building != null)
                        {
                            hrchCellToBuilding[hrchCell] = building;
                        }
                    }
                    else
                    {
                        // A cell since taken by an entity with a different TID keeps its value.
                        if (hrchyNavGrid.getValue(x, y) == (int)tid)
                        {
                            hrchyNavGrid.setValue(x, y, (int)TID.TID_NONE);
                        }
                        if (building != null && hrchCellToBuilding.TryGetValue(hrchCell, out buildingAtCell) && buildingAtCell == building)
                        {
                            hrchCellToBuilding.Remove(hrchCell);
                        }
                    }
                }
            }

            // Only buildings count for protection: +1 on block and -1 on unblock, so each block
            // needs a matching unblock or the counts drift.
            if (building != null)
            {
                changeSpawnProtection(lower, upper, block ? 1 : -1);
            }
        }
    }

    public void blockOrUnblockEnvEntity(Point cell, int width, int height, TID navTID, TID hrchyTID, bool hrchy)
    {
        // Writes navTID over the area with no check of what is already there, so the caller's TID
        // decides whether this blocks or clears.
        navGrid.setArea(cell.x, cell.y, width, height, (int)navTID);

        if (hrchy)
        {
            Point lower = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            // Example: width 4 with tile 2 covers 2 hierarchical cells, and width 1 still covers
            // 1.
            int hrchyW = Mathf.Max(1, width / Constants.SMALL_TILE_PER_BIG_TILE);
            int hrchyH = Mathf.Max(1, height / Constants.SMALL_TILE_PER_BIG_TILE);
            hrchyNavGrid.setArea(lower.x, lower.y, hrchyW, hrchyH, (int)hrchyTID);
        }
    }

    private void getHrchyArea(BattleMapGameEntity entity, ref Point lower, ref Point upper)
    {
        // Uses the total size, not the collision size. Example: lower (3,3) and total 4x4 with
        // tile 2 give upper (4,4).
        Point totalSize = entity.getCommonModel().getTotalSize();
        lower = entity.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        upper = lower + new Point(Mathf.Max(1, totalSize.x / Constants.SMALL_TILE_PER_BIG_TILE) - 1,
            Mathf.Max(1, totalSize.y / Constants.SMALL_TILE_PER_BIG_TILE) - 1);
    }
    #endregion

    #region spawn protection
    private void changeSpawnProtection(Point lower, Point upper, int amount)
    {
        // Example: border 1 with lower (3,3) and upper (4,4) changes cells 2 to 5 on each axis.
        int border = Constants.TILE_SPAWN_PROTECTION;
        for (int y = lower.y - border; y <= upper.y + border; y++)
        {
            for (int x = lower.x - border; x <= upper.x + border; x++)
            {
                if (_spawnProtection.isInside(x, y))
                {
                    // Stored as a counter so protection lasts while any building still covers the
                    // cell.
                    _spawnProtection.setValue(x, y, _spawnProtection.getValue(x, y) + amount);
                }
            }
        }
    }

    public void addExtraProtectionSpawnArea(Point hrchCell)
    {
        if (_spawnProtection.isInside(hrchCell.x, hrchCell.y))
        {
            // Adds one to a single cell; this stacks with any building protection on it.
            _spawnProtection.setValue(hrchCell.x, hrchCell.y, _spawnProtection.getValue(hrchCell.x, hrchCell.y) + 1);
        }
    }

    public bool isSpawnProtectionArea(Point hrchCell)
    {
        // Cells outside the grid are never protected.
        return _spawnProtection.isInside(hrchCell.x, hrchCell.y) && _spawnProtection.getValue(hrchCell.x, hrchCell.y) > 0;
    }

    public bool isHrchCellBlocked(Point hrchCell)
    {
        // Expects a cell inside the hierarchical grid; EnvironmentSpawner passes cells derived
        // from the building limit space.
        return hrchyNavGrid.getValue(hrchCell.x, hrchCell.y) != (int)TID.TID_NONE;
    }
    #endregion

    public void updateGameTriggerSystem(IList<Unit> defUnits, IList<Building> defBuildings, IList<Unit> atkUnits, float dt)
    {
        GameTrigger.updateTriggers(defUnits, defBuildings, atkUnits, dt);
    }
}
