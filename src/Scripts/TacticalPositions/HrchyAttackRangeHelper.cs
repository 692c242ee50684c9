/*
 * For each building and each attack range given by the tactical position system, collects the free
 * hierarchical cells whose fine-grid cell lies within the building's range ellipse. It then labels
 * those cells with pack IDs by a flood fill over four neighbours. fillRange rebuilds the whole
 * table and has to run before getBuildingToRangePack is read. Lookups go from building ID to range
 * to a RangePackage that maps each cell to its pack.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * For every building and every attack range, the hierarchical cells from where a unit of that range reaches the building.
 * The free cells in range are grouped in packs: cells joined by free cells in range share a pack ID (from 1).
 * Walls and other buildings split them, so two points in different packs are on different sides of an obstacle.
 */
public class HrchyAttackRangeHelper
{
    public class RangePackage
    {
        private Dictionary<Point, byte> hrchCellToPackID;

        public RangePackage()
        {
            hrchCellToPackID = new Dictionary<Point, byte>();
        }

        public void addPoint(Point hrchCell, byte packID)
        {
            hrchCellToPackID[hrchCell] = packID;
        }

        public bool tryGetValue(Point hrchCell, out byte packID)
        {
            return hrchCellToPackID.TryGetValue(hrchCell, out packID);
        }

        public bool containsPoint(Point hrchCell)
        {
            return hrchCellToPackID.ContainsKey(hrchCell);
        }

        public int getPackID(Point hrchCell)
        {
            return hrchCellToPackID[hrchCell];
        }
    }

    /// <summary>
    /// Four-way adjacency: diagonal cells join a pack only through a shared side neighbour.
    /// </summary>
    private static readonly Point[] NEIGHBOURS = { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) };

    private BattleMap battleMap;
    //building ID -> attack range -> range package
    private IDictionary<int, Dictionary<int, RangePackage>> buildingToRangePack;

    public HrchyAttackRangeHelper(BattleMap battleMap)
    {
        this.battleMap = battleMap;
        buildingToRangePack = new Dictionary<int, Dictionary<int, RangePackage>>();
    }

    /**
     * Creates the range packages of the buildings for every attack range of the units in the battle
     */
    public void fillRange(IList<Building> buildings, TacticalPositionSystem tps)
    {
        // Old packs are dropped first, so buildings missing from the list lose their entry.
        buildingToRangePack.Clear();
        IList<int> ranges = tps.getAttackRanges();
        for (int i = 0; i < buildings.Count; i++)
        {
            Dictionary<int, RangePackage> rangeToPack = new Dictionary<int, RangePackage>();
            for (int r = 0; r < ranges.Count; r++)
            {
                rangeToPack.Add(ranges[r], createRangePackage(buildings[i], ranges[r]));
            }
            buildingToRangePack[buildings[i].getID()] = rangeToPack;
        }
    }

    public IDictionary<int, Dictionary<int, RangePackage>> getBuildingToRangePack()
    {
        return buildingToRangePack;
    }

    public void clear()
    {
        buildingToRangePack.Clear();
    }

    private RangePackage createRangePackage(Building building, int range)
    {
        Map map = battleMap.map;
        Point pivot = building.getBlockingPivotCell();
        Point hrchPivot = GridExtensions.gridSpaceToGridSpace(pivot, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        // Half-width of the square scanned around the pivot, in hierarchical cells: the range plus
        // the larger building side, in fine cells, divided by SMALL_TILE_PER_BIG_TILE, plus 2. For
        // example, range 6 and sides 3 and 4 with 4 fine cells per big one give (6+4)/4+2 = 4, a 9
        // by 9 scan.
        int margin = (range + Mathf.Max(building.cellsCollW, building.cellsCollH)) / Constants.SMALL_TILE_PER_BIG_TILE + 2;

        List<Point> cellsInRange = new List<Point>();
        for (int y = hrchPivot.y - margin; y <= hrchPivot.y + margin; y++)
        {
            for (int x = hrchPivot.x - margin; x <= hrchPivot.x + margin; x++)
            {
                Point hrchCell = new Point(x, y);
                // Cells off the hierarchical nav grid or blocked never enter a pack, which is what
                // splits packs at walls and buildings.
                if (!map.hrchyNavGrid.isInside(x, y) || map.isHrchCellBlocked(hrchCell))
                    continue;

                Point cell = GridExtensions.gridSpaceToGridSpace(hrchCell, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
                // The test takes the fine-grid cell mapped from the hierarchical one, with a 1 by
                // 1 footprint, against the building's collision size at its pivot; cells at
                // exactly the range count.
                if (TileUtils.insideRangeEllipse(cell.x, cell.y, 1, 1, pivot.x, pivot.y, building.cellsCollW, building.cellsCollH, range, Comparation.lessOrEqual))
                {
                    cellsInRange.Add(hrchCell);
                }
            }
        }

        RangePackage rangePack = new RangePackage();
        HashSet<Point> pending = new HashSet<Point>(cellsInRange);
        Stack<Point> toVisit = new Stack<Point>();
        byte packID = 0;
        for (int i = 0; i < cellsInRange.Count; i++)
        {
            // Remove fails for a cell already taken by an earlier flood, so each cell starts at
            // most one pack.
            if (!pending.Remove(cellsInRange[i]))
                continue;

            packID++;
            rangePack.addPoint(cellsInRange[i], packID);
            toVisit.Push(cellsInRange[i]);
            while (toVisit.Count > 0)
            {
                Point cur = toVisit.Pop();
                for (int n = 0; n < NEIGHBOURS.Length; n++)
                {
                    Point next = cur + NEIGHBOURS[n];
                    // Each pending cell is taken and pushed once, so the fill ends.
                    if (pending.Remove(next))
                    {
                        rangePack.addPoint(next, packID);
                        toVisit.Push(next);
                    }
                }
            }
        }
        return rangePack;
    }
}
