/*
 * Holds a projectile's motion and art settings from a data row and serves them as an
 * ICommonEffectModel, where the traveling effect is the only effect backed by data.
 */
using UnityEngine;

public class ProjectileModel : BaseModel<ProjectileModel>, ICommonEffectModel 
{
    public string Name;
    public string ExportName;
    public string ParticleEmitter;
    public float Speed;
    public float StartHeight;
    public float StartOffset;
    public bool IsBallistic;    
    public string ShadowExportName;
    public bool RandomHitPosition;
    public bool UseRotate;
    public bool UseTopLayer;
    public float Radius;
    public float LifeTime;
    public float HeightMult;
    public bool DrawDebug;
    public string TravelingEffect;

    public ProjectileModel() {}

    /// <summary>
    /// Projectiles have no attack, hit, die, pick-up, placing, appear or destroy effects; each of
    /// these getters returns null.
    /// </summary>
    public string getAttackEffect() {
        return null;
    }

    public string getHitEffect() {
        return null;
    }

    public string getDieEffect() {
        return null;
    }

    public string getPickUpEffect() {
        return null;
    }

    public string getPlacingEffect() {
        return null;
    }

    public string getAppearEffect() {
        return null;
    }

    public string getDestroyEffect() {
        return null;
    }

    public string getTravelingEffect() {
        return TravelingEffect;
    }
}
