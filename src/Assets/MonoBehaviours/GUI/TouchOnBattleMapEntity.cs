/*
 * Handles taps in the village and scout scenes by selecting the entity under the tapped grid cell
 * and deselecting the previous one. The lookup checks buildings first, then traps (village only),
 * then environment entities marked interactable, and it skips entities without a controller. The
 * selection is remembered only if the controller accepts it. unselectAll also clears the selection
 * flag on every building, trap and environment entity, which covers selections set elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchOnBattleMapEntity : TouchOnTapListener
{
    private BattleMapGameEntity _selectedEntity;

    protected override void onTap(Vector2 worldPos)
    {
        SceneManager sceneManager = Singleton<SceneManager>.Instance;
        if (sceneManager.isLoadingScene() || !(sceneManager.isVillage() || sceneManager.isScout()))
        {
            return;
        }

        Point cell = worldPos.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        BattleMapGameEntity entity = getEntityAtCell(cell, sceneManager.isVillage());

        // Tapping the selected entity again keeps it; tapping anything else, even empty ground,
        // clears it.
        if (entity != _selectedEntity)
        {
            setBattleMapEntitySelection(false);
        }

        if (entity != null && entity != _selectedEntity)
        {
            BattleMapEntityController controller = entity.getController();
            controller.setSelected(true, 0f);
            // setSelected can leave the entity unselected, in which case nothing is remembered.
            if (controller.isSelected())
            {
                _selectedEntity = entity;
            }
        }
    }

    private BattleMapGameEntity getEntityAtCell(Point cell, bool withTraps)
    {
        BattleMap battleMap = Singleton<BattleMap>.Instance;

        Building building = battleMap.getBuildingAtCell(cell);
        if (building != null && building.getController() != null)
        {
            return building;
        }

        // Scout passes false, so traps can only be picked in the village.
        if (withTraps)
        {
            IList<Trap> traps = battleMap.getAllTraps();
            for (int i = 0; i < traps.Count; i++)
            {
                if (traps[i].getController() != null && isAtCell(traps[i], cell))
                {
                    return traps[i];
                }
            }
        }

        IList<EnvironmentEntity> envEntities = battleMap.getEnvEntities();
        for (int i = 0; i < envEntities.Count; i++)
        {
            EnvironmentEntity env = envEntities[i];
            if (env.envModel.Interactuable && env.getController() != null && isAtCell(env, cell))
            {
                return env;
            }
        }
        return null;
    }

    private bool isAtCell(BattleMapGameEntity entity, Point cell)
    {
        Point size = entity.getCommonModel().getTotalSize();
        // Footprint test with the entity cell as the lowest corner: an entity at (4,6) of size 2x2
        // covers x 4..5 and y 6..7.
        return cell.x >= entity.cell.x && cell.x < entity.cell.x + size.x
            && cell.y >= entity.cell.y && cell.y < entity.cell.y + size.y;
    }

    public void setBattleMapEntitySelection(bool selected)
    {
        if (_selectedEntity == null)
        {
            return;
        }

        // Passing true reselects the current entity; only false clears the field.
        _selectedEntity.getController().setSelected(selected, 0f);
        if (!selected)
        {
            _selectedEntity = null;
        }
    }

    public void unselectAll()
    {
        setBattleMapEntitySelection(false);

        BattleMap battleMap = Singleton<BattleMap>.Instance;
        unselect(battleMap.getAllBuidings());
        unselect(battleMap.getAllTraps());
        unselect(battleMap.getEnvEntities());
    }

    private void unselect<T>(IList<T> entities) where T : BattleMapGameEntity
    {
        for (int i = 0; i < entities.Count; i++)
        {
            BattleMapEntityController controller = entities[i].getController();
            if (controller != null && controller.isSelected())
            {
                controller.setSelected(false, 0f);
            }
        }
    }
}
