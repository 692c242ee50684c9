using UnityEngine;

public class TouchOnBattleMapToDeploy : MonoBehaviour
{
    void Start()
    {
        Singleton<TouchController>.Instance.OnTap += onTap;
    }

    void OnDestroy()
    {
        if (Singleton<TouchController>.Instance != null)
        {
            Singleton<TouchController>.Instance.OnTap -= onTap;
        }
    }

    private void onTap(Vector2 worldPos)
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
