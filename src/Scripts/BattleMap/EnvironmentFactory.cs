/*
 * Builds an environment entity from a pool kept per model name. It loads the prefab chosen by TID,
 * takes an object, and initialises the entity. It then sets the sprite, sorting order and
 * position, and initialises the controller if there is one. The shared GUI is reset and gets
 * listeners only in the village. The entity is registered with EntityManager when its id is not
 * negative. changeEntityState only stores the new state on the entity.
 */
using UnityEngine;

public class EnvironmentFactory
{
    private const int MAX_POOLED_ENV = 200;

    private Transform _container;

    public EnvironmentFactory(Transform container)
    {
        _container = container;
    }

    public EnvironmentEntity createEnvEntity(EnvironmentModel envModel, Point cell, BattleMap world, int id, EntityProcessor.EntityState entityState)
    {
        // The pool is keyed by model name and holds up to MAX_POOLED_ENV objects.
        PoolSystem.initPrefabPool(envModel.Name, Resources.Load<GameObject>(getPrefabPath(envModel.TID)), _container, 0, MAX_POOLED_ENV);
        GameObject envGO = PoolSystem.newObject(envModel.Name);
        // Appending the id tells instances apart in the scene hierarchy.
        envGO.name = envModel.Name + " " + id;

        EnvironmentEntity env = envGO.GetComponent<EnvironmentEntity>();
        // Must run before the sprite placement below, because the centre and collision pivot
        // depend on the cell and model set here.
        env.init(world, envModel, cell, id, entityState);

        SpriteRenderer spriteRenderer = envGO.transform.Find("Sprite").GetComponent<SpriteRenderer>();
        SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(envModel.ExportNameBase);
        spriteRenderer.sprite = SpriteCache.Instance.spriteFrameByName(envModel.ExportName, spriteInfo.fileName);
        // Sorting comes from the collision pivot, so pieces lower on the map draw in the right
        // order.
        spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(env.calculateAndGetCollisionPivot(), 160);
        CSTransform.setPosition(spriteRenderer.transform, env.getCenter());

        if (env.getController() != null)
        {
            env.getController().init();
        }
        BHUDSharedBuildingGUI sharedGUI = envGO.GetComponentInChildren<BHUDSharedBuildingGUI>(true);
        if (sharedGUI != null)
        {
            // Clears listeners a pooled object may keep from earlier use; new ones are added only
            // in the village.
            sharedGUI.unRegisterAllListeners();
            if (Singleton<SceneManager>.Instance.isVillage())
            {
                sharedGUI.setBuildingAndRegisterListeners(env);
            }
        }
        // Entities with a negative id are not registered.
        if (id >= 0)
        {
            Singleton<EntityManager>.Instance.registerEntity(env);
        }
        return env;
    }

    public void changeEntityState(EnvironmentEntity envEntity, EntityProcessor.EntityState newState)
    {
        envEntity.entityState = newState;
    }

    private static string getPrefabPath(TID tid)
    {
        switch (tid)
        {
            case TID.TID_ENV_WATER:
                return ResourcePaths.envWaterPrefab;
            case TID.TID_ENV_FOREST_1:
            case TID.TID_ENV_FOREST_2:
            case TID.TID_ENV_FOREST_3:
                return ResourcePaths.envForestRefPath;
            case TID.TID_ENV_TREE_BIG:
            case TID.TID_ENV_TREE_SMALL_1:
            case TID.TID_ENV_TREE_SMALL_2:
                return ResourcePaths.envTreePrefab;
            // Any other TID uses the obstacle prefab.
            default:
                return ResourcePaths.obstacleRefPath;
        }
    }
}
