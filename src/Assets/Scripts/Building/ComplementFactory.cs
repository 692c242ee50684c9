/*
 * Builds the child objects attached to a map entity: an HP bar, construction posts and GUI
 * prefabs. The HP bar and post-container prefabs are loaded from Resources once, cached in fields,
 * and instantiated on each call; GUI prefabs are loaded again on every call. initConstructionPost
 * creates a hidden post container under the entity and connects its controller to the entity's
 * controller. setupConstructionPosts then fills a pole controller with four pooled poles at the
 * footprint corners and makes it visible.
 */
using UnityEngine;

public class ComplementFactory
{
    /// <summary>
    /// Cached HP bar prefab. It stays null until the first createHPBar call loads it.
    /// </summary>
    private GameObject _hpBarRef;
    private GameObject _constructingPostsRef;

    public ComplementFactory()
    {
    }

    /// <summary>
    /// Each call returns a new, unparented instance, which setHPBarPosition then parents and
    /// places.
    /// </summary>
    public GameObject createHPBar()
    {
        if (_hpBarRef == null)
        {
            _hpBarRef = Resources.Load<GameObject>(ResourcePaths.HPBarRefPath);
        }
        GameObject hpBar = Object.Instantiate(_hpBarRef);
        hpBar.name = "HPBar";
        return hpBar;
    }

    /// <summary>
    /// Places the bar above the building's center by the model height times half a tile, so Height
    /// 3 lifts it 3 * HALF_TILE_SIZE_Y. building.setHPBar runs only after the bar is placed.
    /// </summary>
    public void setHPBarPosition(Transform buildingStructure, Building building, GameObject hpbar)
    {
        hpbar.transform.SetParent(buildingStructure);
        Vector2 center = building.getCenter();
        float top = building.buildingModel.Height * Constants.HALF_TILE_SIZE_Y;
        CSTransform.setPosition(hpbar.transform, center.x, center.y + top);
        building.setHPBar();
    }

    public void initConstructionPost(BattleMapGameEntity building)
    {
        if (_constructingPostsRef == null)
        {
            _constructingPostsRef = Resources.Load<GameObject>(ResourcePaths.constructingPostsRefPath);
        }
        GameObject posts = Object.Instantiate(_constructingPostsRef);
        posts.name = "ConstructingPosts";
        posts.transform.SetParent(building.transform);
        // A zero local position puts the posts at the entity's origin.
        posts.transform.localPosition = Vector3.zero;

        ConstructionPoleController poleController = posts.GetComponent<ConstructionPoleController>();
        // If the prefab has no pole controller, one is added, so initListeners always has a
        // target.
        if (poleController == null)
        {
            poleController = posts.AddComponent<ConstructionPoleController>();
        }
        poleController.initListeners(building.getController());
        // The posts start hidden, and setupConstructionPosts makes them visible again.
        posts.transform.setVisibleRecursive(false);
    }

    public void setupConstructionPosts(BattleMapGameEntity entity, ConstructionPoleController poleController)
    {
        Point pivot = entity.calculateAndGetCollisionPivot();
        // These are the four corners of the collision footprint in grid cells. For a 3x2 footprint
        // with pivot (5,7), they are (5,7), (7,7), (5,8) and (7,8). With a width or height of 1,
        // corners coincide and poles stack on the same cell.
        Point[] corners = {
            pivot,
            pivot + new Point(entity.cellsCollW - 1, 0),
            pivot + new Point(0, entity.cellsCollH - 1),
            pivot + new Point(entity.cellsCollW - 1, entity.cellsCollH - 1)
        };

        for (int i = 0; i < corners.Length; i++)
        {
            GameObject pole = PoolSystem.buildingConstructionPolesPrefabPool.newObject();
            pole.transform.SetParent(poleController.transform);
            CSTransform.setPosition(pole.transform, corners[i].gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE));
            SpriteRenderer spriteRenderer = pole.GetComponentInChildren<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                // One above the layer order computed for the corner cell, so the pole draws over
                // what sorts at that cell.
                spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(corners[i], 160) + 1;
            }
            poleController.addPole(pole.transform);
        }
        // Shows the whole controller hierarchy, including posts hidden by initConstructionPost.
        poleController.transform.setVisibleRecursive(true);
    }

    public static void attachVillageEntityGUI(GameObject entityGO, BattleMapGameEntity building)
    {
        GameObject gui = attachGUI(entityGO, building, ResourcePaths.villageEntityGUIRefPath);
        // Passing true includes inactive children, so HUDs disabled in the prefab still receive
        // the building and its listeners.
        BHUD[] huds = gui.GetComponentsInChildren<BHUD>(true);
        for (int i = 0; i < huds.Length; i++)
        {
            huds[i].setBuildingAndRegisterListeners(building);
        }
    }

    public static void attachAttackEntityGUI(GameObject entityGO, Building building)
    {
        attachGUI(entityGO, building, ResourcePaths.attackEntityGUIRefPath);
    }

    /// <summary>
    /// Loads the prefab on every call without caching, names it GUI and centers it on the building.
    /// </summary>
    private static GameObject attachGUI(GameObject entityGO, BattleMapGameEntity building, string path)
    {
        GameObject gui = Object.Instantiate(Resources.Load<GameObject>(path));
        gui.name = "GUI";
        gui.transform.SetParent(entityGO.transform);
        CSTransform.setPosition(gui.transform, building.getCenter());
        return gui;
    }
}
