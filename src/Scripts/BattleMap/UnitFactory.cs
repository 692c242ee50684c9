/*
 * Hands out unit objects from a pool, set up once under the container with room for up to 300
 * units. createUnit names the object after the model and id, adds an HP bar only if the object
 * lacks one, and initializes the Unit. freeUnit returns the object to the pool, and clear empties
 * it.
 */
using UnityEngine;

public class UnitFactory
{
    private const int MAX_POOLED_UNITS = 300;

    private BattleMap _world;
    private ComplementFactory _complementFactory;

    public UnitFactory(BattleMap world, ComplementFactory complementFactory, Transform container)
    {
        _world = world;
        _complementFactory = complementFactory;
        GameObject unitPrefab = Resources.Load<GameObject>(ResourcePaths.unitRefPath);
        PoolSystem.initUnitPrefabPool(unitPrefab, container, MAX_POOLED_UNITS, 0);
    }

    public Unit createUnit(UnitModel unitModel, Team team, int id)
    {
        GameObject unitGO = PoolSystem.unitPrefabPool.newObject();
        unitGO.name = unitModel.Name + " " + id;

        Unit unit = unitGO.GetComponent<Unit>();
        // A reused pooled object keeps the bar it got earlier, so a bar is made only the first
        // time an object is handed out.
        if (unitGO.GetComponentInChildren<HPBar>() == null)
        {
            GameObject hpBar = _complementFactory.createHPBar();
            hpBar.transform.SetParent(unitGO.transform);
            // The bar sits 0.1 above the unit's top: its height in tiles times the tile height.
            hpBar.transform.localPosition = new Vector3(0, unitModel.Height * Constants.BATTLE_MAP_TILE_SIZE_Y + 0.1f, 0);
            CSTransform.setScale(hpBar.transform, 0.5f, 2f);
        }

        unit.init(_world, unitModel, team, id);
        return unit;
    }

    public void freeUnit(Unit unit)
    {
        PoolSystem.unitPrefabPool.free(unit.gameObject);
    }

    public void clear()
    {
        PoolSystem.unitPrefabPool.clear();
    }
}
