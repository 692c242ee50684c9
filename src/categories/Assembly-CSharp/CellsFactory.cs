/*
 * Builds the ground sprite and the cell markers under a building on the battle map.
 * createCellController adds the controller beneath the building. createCells takes one pooled
 * sprite per collision cell and hands it to that controller, and updateCellPos moves those sprites
 * to a new pivot in the same order createCells made them. Cells and ground share the
 * BuildingGround layer and the same per-cell sorting rule.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CellsFactory
{
    public static void createGround(Building building, bool visible)
    {
        BuildingModel model = building.buildingModel;
        GameObject ground = new GameObject("Ground");
        ground.transform.SetParent(building.transform);
        SpriteRenderer spriteRenderer = ground.AddComponent<SpriteRenderer>();
        // Ground sprite names count big tiles, at least 1 each way. With 4 small tiles per big
        // tile, an 8x3 building gives 2 and 0, raised to 1, and loads ground_2x1.
        int hrchyW = Mathf.Max(1, model.Width / Constants.SMALL_TILE_PER_BIG_TILE);
        int hrchyH = Mathf.Max(1, model.Height / Constants.SMALL_TILE_PER_BIG_TILE);
        spriteRenderer.sprite = Resources.Load<Sprite>(ResourcePaths.hrchyGroundPath + ResourcePaths.pathSeparator + "ground_" + hrchyW + "x" + hrchyH);
        spriteRenderer.sortingLayerName = "BuildingGround";
        spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(building.cell, 160);
        spriteRenderer.enabled = visible;
        CSTransform.setPosition(ground.transform, building.getCenter());
    }

    public static void createCellController(Building building)
    {
        GameObject cells = new GameObject("Cells");
        cells.transform.SetParent(building.transform);
        CellsController cellsController = cells.AddComponent<CellsController>();
        cellsController.debugColor = Color.white;
        cellsController.setPivot(building.transform.Find("Sprite"));
        cellsController.initListeners();
    }

    public static void createCells(BattleMapGameEntity entity, CellsController cellsController)
    {
        Point pivot = entity.calculateAndGetCollisionPivot();
        // Rows are outer and columns inner, so sprite number i belongs to cell (i % cellsCollW, i
        // / cellsCollW) from the pivot; updateCellPos relies on this order.
        for (int y = 0; y < entity.cellsCollH; y++)
        {
            for (int x = 0; x < entity.cellsCollW; x++)
            {
                GameObject cellGO = PoolSystem.buildingCellPrefabPool.newObject();
                cellGO.transform.SetParent(cellsController.transform);
                SpriteRenderer spriteRenderer = cellGO.GetComponent<SpriteRenderer>();
                placeCell(spriteRenderer, pivot + new Point(x, y));
                cellsController.addCellSpriteRenderer(spriteRenderer);
            }
        }
    }

    public static void updateCellPos(BattleMapGameEntity entity, CellsController cellsController, List<SpriteRenderer> spriteRenderers)
    {
        Point pivot = entity.calculateAndGetCollisionPivot();
        int i = 0;
        for (int y = 0; y < entity.cellsCollH; y++)
        {
            // Stops once the sprites run out, leaving the remaining cells without a sprite.
            // Sprites beyond the cell count stay where they were.
            for (int x = 0; x < entity.cellsCollW && i < spriteRenderers.Count; x++, i++)
            {
                placeCell(spriteRenderers[i], pivot + new Point(x, y));
            }
        }
    }

    private static void placeCell(SpriteRenderer spriteRenderer, Point cell)
    {
        CSTransform.setPosition(spriteRenderer.transform, cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE));
        spriteRenderer.sortingLayerName = "BuildingGround";
        spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, 160);
    }
}
