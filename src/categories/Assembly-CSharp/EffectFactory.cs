/*
 * Builds an Effect from the effect model found by name. It attaches audio and particle parts when
 * the model names a sound or an emitter, and an image when one is called for. The experience-gain
 * effect gets its own image component on a new object. Other models with an export name get a copy
 * of a shared prefab, loaded once and kept; its sprite frame is set from the model's sheet and
 * rotated by the angle.
 */
using UnityEngine;

public class EffectFactory
{
    private BattleMap _world;
    private EffectManager _effectManager;
    private GameObject _effectImageRef;

    public EffectFactory(BattleMap world, EffectManager effectManager)
    {
        _world = world;
        _effectManager = effectManager;
    }

    public Effect createEffect(string effectName, float duration, float posX, float posY, float debugDamageRad, float angle)
    {
        EffectModel model = BaseModel<EffectModel>.findByProperty("Name", effectName);
        if (model == null)
        {
            // An unknown effect name yields null rather than an effect.
            return null;
        }

        Effect effect = new Effect(_effectManager, model);

        if (!string.IsNullOrEmpty(model.Sound))
        {
            effect.setEffectAudio(new EffectAudio(effect));
        }

        if (!string.IsNullOrEmpty(model.ParticleEmitter))
        {
            effect.setEffectParticle(new EffectParticle(effect));
        }

        // The image is placed at this world position. A model that is not experience gain and has
        // no export name gets no image at all.
        Vector2 worldPos = new Vector2(posX, posY);
        if (model.Name == EffectModel.EXPGain)
        {
            EffectImageEXPGain image = new GameObject(model.Name).AddComponent<EffectImageEXPGain>();
            image.init(_world, model, worldPos, duration, effect);
            effect.setEffectImage(image);
        }
        else if (!string.IsNullOrEmpty(model.ExportName))
        {
            if (_effectImageRef == null)
            {
                _effectImageRef = Resources.Load<GameObject>(ResourcePaths.effectImageRefPath);
            }
            GameObject imageGO = Object.Instantiate(_effectImageRef);
            imageGO.name = model.Name;

            SpriteRenderer spriteRenderer = imageGO.transform.Find("Sprite").GetComponent<SpriteRenderer>();
            SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(model.SpriteSheet);
            spriteRenderer.sprite = SpriteCache.Instance.spriteFrameByName(model.ExportName, spriteInfo.fileName);
            CSTransform.setRotationZ(spriteRenderer.transform, angle);

            EffectImage image = imageGO.GetComponent<EffectImage>();
            image.init(_world, model, worldPos, duration, effect);
            effect.setEffectImage(image);
        }

        return effect;
    }
}
