/*
 * In an attack scene that is not loading, and whose battle has not ended, turns a tap into a grid
 * cell and deploys there. It casts a spell when the selected attack item's type is exactly
 * SpellItem; otherwise, including when nothing is selected, it tries to spawn a unit.
 */
using UnityEngine;

public class TouchOnBattleMapToDeploy : TouchOnTapListener
{
    protected override void onTap(Vector2 worldPos)
    {
        SceneManager sceneManager = Singleton<SceneManager>.Instance;
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        if (sceneManager.isLoadingScene() || !sceneManager.isAttack() || battleMap.getAttackManager().getBattleController().isBattleEnded())
        {
            return;
        }

        Point cell = worldPos.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        if (battleMap.getAttackManager().getAttackItems().isTypeOfSelectedItem(typeof(SpellItem)))
        {
            battleMap.tryToSpawnSpell(cell);
        }
        else
        {
            battleMap.tryToSpawnUnit(cell);
        }
    }
}
