/*
 * Sorts units into a fixed grid of square cells over the map, so collision queries only scan
 * nearby units. A position maps to the cell index row * cols + col. Positions are clamped, so
 * anything outside the map lands in an edge cell. A dictionary remembers each unit's current cell,
 * so updates and removals touch a single list. After a unit moves, updateUnit must be called,
 * otherwise the unit stays listed in its old cell. getUnitColliders returns the units in the 3x3
 * block of cells around a point, leaving out the owner.
 */
using System.Collections.Generic;
using UnityEngine;

// the origin is the map's left point, at the middle of its height
public class SpatialHashGrid
{
    private float _cellSize;
    private Vector2 _lowerLeft;
    private int _cols;
    private int _rows;
    private List<Unit>[] _cells;
    private Dictionary<Unit, int> _unitCell = new Dictionary<Unit, int>();
    private List<Unit> _colliders = new List<Unit>();

    public SpatialHashGrid(float width, float height, float cellSize, Vector2 origin)
    {
        _cellSize = cellSize;
        // The origin is the left edge at mid-height, so the bottom edge lies half the height below
        // it.
        _lowerLeft = new Vector2(origin.x, origin.y - height / 2);
        // The count is rounded up so a partial last cell still covers the edge; for example, width
        // 10 with cell size 3 gives 4 columns.
        _cols = Mathf.CeilToInt(width / cellSize);
        _rows = Mathf.CeilToInt(height / cellSize);
        _cells = new List<Unit>[_cols * _rows];
        for (int i = 0; i < _cells.Length; i++)
        {
            _cells[i] = new List<Unit>();
        }
    }

    private int col(float x)
    {
        // Example: with lowerLeft.x 0 and cell size 2, x = 5 gives floor(2.5) = 2, and x = -1
        // gives -1, clamped to 0.
        return Mathf.Clamp(Mathf.FloorToInt((x - _lowerLeft.x) / _cellSize), 0, _cols - 1);
    }

    private int row(float y)
    {
        return Mathf.Clamp(Mathf.FloorToInt((y - _lowerLeft.y) / _cellSize), 0, _rows - 1);
    }

    private int indxOf(Vector2 worldPos)
    {
        return row(worldPos.y) * _cols + col(worldPos.x);
    }

    public void addUnit(Unit unit)
    {
        int indx = indxOf(unit.getCenter());
        // There is no check for a unit already present: adding it again lists it in a second cell
        // while the dictionary keeps only the latest index, so units already in the grid go
        // through updateUnit.
        _cells[indx].Add(unit);
        _unitCell[unit] = indx;
    }

    public void removeUnit(Unit unit)
    {
        int indx;
        if (_unitCell.TryGetValue(unit, out indx))
        {
            _cells[indx].Remove(unit);
            _unitCell.Remove(unit);
        }
    }

    public void updateUnit(Unit unit)
    {
        int indx;
        int newIndx = indxOf(unit.getCenter());
        if (_unitCell.TryGetValue(unit, out indx))
        {
            // A unit that is not yet tracked skips this block and is simply added below, so
            // updateUnit also works as an insert.
            if (indx == newIndx)
            {
                return;
            }
            _cells[indx].Remove(unit);
        }
        _cells[newIndx].Add(unit);
        _unitCell[unit] = newIndx;
    }

    // the list is reused by the next call
    public IList<Unit> getUnitColliders(Vector2 worldPos, Unit owner)
    {
        // The same list instance is cleared and returned on every call, so a caller must finish
        // with it, or copy it, before querying again.
        _colliders.Clear();
        int c = col(worldPos.x);
        int r = row(worldPos.y);
        // Only the query cell and its eight neighbours are scanned, fewer at the grid border, so a
        // unit is found only if its centre's cell touches the query cell.
        for (int y = Mathf.Max(0, r - 1); y <= Mathf.Min(_rows - 1, r + 1); y++)
        {
            for (int x = Mathf.Max(0, c - 1); x <= Mathf.Min(_cols - 1, c + 1); x++)
            {
                List<Unit> units = _cells[y * _cols + x];
                for (int i = 0; i < units.Count; i++)
                {
                    if (units[i] != owner)
                    {
                        _colliders.Add(units[i]);
                    }
                }
            }
        }
        return _colliders;
    }

    public void clear()
    {
        for (int i = 0; i < _cells.Length; i++)
        {
            _cells[i].Clear();
        }
        _unitCell.Clear();
        _colliders.Clear();
    }
}
