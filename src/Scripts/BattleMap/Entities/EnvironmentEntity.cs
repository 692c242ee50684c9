/*
 * Places a multi-cell environment piece on the battle map and sizes its collision footprint from
 * the model's block size, which can be smaller than the model's total size. EntityProcessor
 * records, through setNeighbour, which of the four sides touch another piece of the same kind.
 * needToBlockArea and getBlockArea then give the strip between the collision block and the edge of
 * the total area on that side. init must run first, because it sets the model, the collision size
 * and the cell that getBlockArea reads.
 */
using UnityEngine;

public class EnvironmentEntity : BattleMapGameEntity
{
    public enum EnvEntityArea
    {
        Top,
        Right,
        Bottom,
        Left
    }

    public EnvironmentModel envModel;
    public EntityProcessor.EntityState entityState;

    /// <summary>
    /// One flag per EnvEntityArea, indexed by the enum value (Top 0, Right 1, Bottom 2, Left 3).
    /// </summary>
    private bool[] _neighbours = new bool[4];

    public virtual bool init(BattleMap world, EnvironmentModel envModel, Point cell, int id, EntityProcessor.EntityState entityState)
    {
        init(id, world);
        this.envModel = envModel;
        this.entityState = entityState;
        Point blockSize = envModel.getBlockSize();
        cellsCollW = blockSize.x;
        cellsCollH = blockSize.y;
        // Cleared on every init because the factory takes these objects from a pool, and flags
        // from an earlier use would otherwise remain.
        for (int i = 0; i < _neighbours.Length; i++)
        {
            _neighbours[i] = false;
        }
        // Runs last because setCell also recomputes the world centre from the cell and the
        // collision size set above.
        setCell(cell);
        return true;
    }

    public override ICommonModel getCommonModel()
    {
        return envModel;
    }

    public override void setCell(Point newCell)
    {
        base.setCell(newCell);
        updateCenter();
    }

    public override void updateCenter()
    {
        center = getCenterCell().gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
    }

    public void setNeighbour(EnvEntityArea area, bool hasNeighbour)
    {
        _neighbours[(int)area] = hasNeighbour;
    }

    // a neighbour of the same kind on that side: the gap between both is blocked too
    public bool needToBlockArea(EnvEntityArea area)
    {
        return _neighbours[(int)area];
    }

    /// <summary>
    /// The strip lies outside the collision block, out to the total-area edge. Example: cell (9,9),
    /// total 4x4, pivot (10,10), collision 2x2; Top gives areaCell (10,12) and size (2, 9+4-12=1),
    /// and Bottom gives areaCell (10,9) and size (2, 10-9=1).
    /// </summary>
    public void getBlockArea(EnvEntityArea area, ref Point areaCell, ref Point collArea)
    {
        Point pivot = calculateAndGetCollisionPivot();
        Point totalSize = envModel.getTotalSize();
        switch (area)
        {
            case EnvEntityArea.Top:
                areaCell = new Point(pivot.x, pivot.y + cellsCollH);
                collArea = new Point(cellsCollW, cell.y + totalSize.y - areaCell.y);
                break;
            case EnvEntityArea.Right:
                areaCell = new Point(pivot.x + cellsCollW, pivot.y);
                collArea = new Point(cell.x + totalSize.x - areaCell.x, cellsCollH);
                break;
            case EnvEntityArea.Bottom:
                areaCell = new Point(pivot.x, cell.y);
                collArea = new Point(cellsCollW, pivot.y - cell.y);
                break;
            case EnvEntityArea.Left:
                areaCell = new Point(cell.x, pivot.y);
                collArea = new Point(pivot.x - cell.x, cellsCollH);
                break;
        }
    }
}
