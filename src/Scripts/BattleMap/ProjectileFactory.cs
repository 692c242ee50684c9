/*
 * Builds projectiles from a shared pool of arrow objects. The constructor sets up the pool once,
 * using the loaded prefab and the given container. Each create call takes an object from the pool
 * and names it after the model. It then gives the child sprite the model's frame from the
 * units-and-projectiles atlas and its sorting layer, and finally initializes the Projectile
 * component with the shot's data.
 */
using UnityEngine;

public class ProjectileFactory
{
    private BattleMap _world;

    public ProjectileFactory(BattleMap world, Transform container)
    {
        _world = world;
        PoolSystem.initArrowProjectilePool(Resources.Load<GameObject>(ResourcePaths.projectileRefPath), container);
    }

    public Projectile createProjectile(ProjectileModel projModel, BattleMapGameEntity shooter, int damage, int damageRadius,
        Vector2 target, bool showDamageFloatingNumberOnInpact, bool criticalHit)
    {
        // A pooled object may still carry an earlier projectile's name, sprite and layer, so all
        // three are set again on every call.
        GameObject projGO = PoolSystem.arrowProjectile.newObject();
        projGO.name = projModel.Name;

        SpriteRenderer spriteRenderer = projGO.GetComponentInChildren<SpriteRenderer>();
        SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(ResourcePaths.FullAtlasUnitsAndProjectiles);
        spriteRenderer.sprite = SpriteCache.Instance.spriteFrameByName(projModel.ExportName, spriteInfo.fileName);
        spriteRenderer.sortingLayerName = projModel.UseTopLayer ? "ItemsGUI" : "Items";

        Projectile projectile = projGO.GetComponent<Projectile>();
        projectile.init(projModel, shooter, damage, damageRadius, target, showDamageFloatingNumberOnInpact, criticalHit);
        return projectile;
    }
}
