/*
 * On construction, places up to num random environment pieces on the map. Only models with a
 * positive RespawnWeight take part. For each piece it picks a model by weight, then lists the free
 * aligned cells inside the building limit space. It picks one of those cells uniformly and adds
 * the piece in Bottom state with a fresh ID. When the total weight is zero, nothing is placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentSpawner
{
    private BattleMap _battleMap;
    private List<EnvironmentModel> _models = new List<EnvironmentModel>();
    private int _totalWeight;

    public EnvironmentSpawner(BattleMap battleMap, int num)
    {
        _battleMap = battleMap;

        List<EnvironmentModel> allModels = BaseModel<EnvironmentModel>.getAllExcelRows();
        for (int i = 0; i < allModels.Count; i++)
        {
            if (allModels[i].RespawnWeight > 0)
            {
                _models.Add(allModels[i]);
                // The summed weight is the range that chooseModel rolls over.
                _totalWeight += allModels[i].RespawnWeight;
            }
        }

        if (_totalWeight == 0)
        {
            // With no weighted models there is nothing to choose from, so spawning stops here.
            return;
        }

        for (int i = 0; i < num; i++)
        {
            EnvironmentModel model = chooseModel();
            List<Point> freeCells = getFreeCells(model);
            if (freeCells.Count == 0)
            {
                // A model with no room is skipped, so fewer than num pieces may be placed.
                continue;
            }
            // Random.Range with ints excludes the maximum, so every index in the list can be
            // picked.
            Point cell = freeCells[Random.Range(0, freeCells.Count)];
            _battleMap.addEnvEntity(EntityProcessor.EntityState.Bottom, model, cell, AdminID.getNextValidID());
        }
    }

    private EnvironmentModel chooseModel()
    {
        // The roll is reduced by each weight until it goes negative. Example: weights 3 and 1 give
        // total 4; rolls 0 to 2 pick the first model and roll 3 picks the second.
        int weight = Random.Range(0, _totalWeight);
        for (int i = 0; i < _models.Count; i++)
        {
            weight -= _models[i].RespawnWeight;
            if (weight < 0)
            {
                return _models[i];
            }
        }
        return _models[_models.Count - 1];
    }

    private List<Point> getFreeCells(EnvironmentModel model)
    {
        List<Point> freeCells = new List<Point>();
        LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
        int tile = Constants.SMALL_TILE_PER_BIG_TILE;
        // Rounds the minimum up to a multiple of the tile size, e.g. minimum 5 with tile 2 gives
        // 6, so cells line up with hierarchical cells.
        int firstX = (limit.minX + tile - 1) / tile * tile;
        int firstY = (limit.minY + tile - 1) / tile * tile;

        // A candidate fits only when its whole area ends at or below maxY, and likewise at or
        // below maxX.
        for (int y = firstY; y + model.Height <= limit.maxY; y += tile)
        {
            for (int x = firstX; x + model.Width <= limit.maxX; x += tile)
            {
                Point cell = new Point(x, y);
                // The area must be empty in the grids, and no existing environment entity may
                // overlap it.
                if (isAreaFree(cell, model.Width, model.Height) && !_battleMap.isEnvEntityAtCell(cell, model.Width, model.Height))
                {
                    freeCells.Add(cell);
                }
            }
        }
        return freeCells;
    }

    private bool isAreaFree(Point cell, int width, int height)
    {
        Map map = _battleMap.map;
        for (int y = cell.y; y < cell.y + height; y++)
        {
            for (int x = cell.x; x < cell.x + width; x++)
            {
                // Any non-empty value in the nav grid means the fine cell is taken.
                if (map.navGrid.getValue(x, y) != (int)TID.TID_NONE)
                {
                    return false;
                }
            }
        }

        Point hrchyCell = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        int tile = Constants.SMALL_TILE_PER_BIG_TILE;
        // Checks width/tile by height/tile hierarchical cells, and at least one each way, e.g.
        // width 1 with tile 2 still checks one.
        for (int y = 0; y < Mathf.Max(1, height / tile); y++)
        {
            for (int x = 0; x < Mathf.Max(1, width / tile); x++)
            {
                if (map.isHrchCellBlocked(hrchyCell + new Point(x, y)))
                {
                    return false;
                }
            }
        }
        return true;
    }
}
