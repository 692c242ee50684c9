/*
 * Builds a trap object from a prefab loaded on first use. It names and parents the object, then
 * initializes the Trap component. Next it picks the triggered or armed frame from the model's
 * atlas, places that sprite on the trap's center, and sets the sorting order from the collision
 * pivot. It then initializes the controller and the construction post. Village GUI is added only
 * in the village scene, and the trap is registered with the entity manager only when its id is not
 * negative.
 */
using UnityEngine;

public class TrapFactory
{
    private BattleMap _world;
    private Transform _container;
    private GameObject _trapRef;

    public TrapFactory(BattleMap world, Transform container)
    {
        _world = world;
        _container = container;
    }

    public Trap createTrap(TrapModel trapModel, Team team, Point cell, int id, bool triggered)
    {
        if (_trapRef == null)
        {
            _trapRef = Resources.Load<GameObject>(ResourcePaths.trapRefPath);
        }
        GameObject trapGO = Object.Instantiate(_trapRef);
        trapGO.name = trapModel.Name + " Lvl: " + trapModel.Level;
        trapGO.transform.SetParent(_container);

        Trap trap = trapGO.GetComponent<Trap>();
        trap.init(_world, trapModel, team, cell, id, triggered);

        SpriteRenderer spriteRenderer = trapGO.transform.Find("Sprite").GetComponent<SpriteRenderer>();
        SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(trapModel.ExportNameBase);
        string exportName = triggered ? trapModel.ExportNameTriggered : trapModel.ExportName;
        spriteRenderer.sprite = SpriteCache.Instance.spriteFrameByName(exportName, spriteInfo.fileName);
        // This step follows trap.init, which received the cell that getCenter is read from.
        CSTransform.setPosition(spriteRenderer.transform, trap.getCenter());

        BuildingGraphic graphic = trapGO.GetComponentInChildren<BuildingGraphic>();
        graphic.init(trap);
        graphic.setSoringOrder(TileUtils.calculateLayerSortingOrder(trap.calculateAndGetCollisionPivot(), 160));

        trap.getController().init();
        _world.getComplementFactory().initConstructionPost(trap);
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            ComplementFactory.attachVillageEntityGUI(trapGO, trap);
        }
        // A negative id leaves the trap unregistered.
        if (id >= 0)
        {
            Singleton<EntityManager>.Instance.registerEntity(trap);
        }
        return trap;
    }
}
