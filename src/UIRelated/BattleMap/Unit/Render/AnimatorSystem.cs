/*
 * Plays sprite animations on one SpriteRenderer. Animations are stored per name as arrays, and
 * setAnim plays the first entry of the chosen one and rewinds it. update advances stateTime while
 * updates are allowed, and updateNow swaps the sprite and fires the frame's events only when the
 * frame index changes. scheduleUpdate registers the animator with the battle batch update, and
 * finalize leaves it and clears the playback state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorSystem
{
    public const int ANIMATION_MODE_LOOP = 0;

    protected BaseGameEntity owner;
    protected Transform spriteTransform;
    protected SpriteRenderer spriteRenderer;
    /// <summary>
    /// BuildingAnimatorSystem fills it; setAnim throws KeyNotFoundException for a name never
    /// loaded.
    /// </summary>
    protected Dictionary<string, SpriteAnimation[]> animations = new Dictionary<string, SpriteAnimation[]>();
    protected string animName;
    protected SpriteAnimation curAnim;
    // ANIMATION_MODE_LOOP loops; any other mode plays once and keeps the last frame
    protected int animationMode;
    protected bool allowUpdate;
    /// <summary>
    /// -1 matches no frame index, so the next updateNow always applies the sprite, even for frame
    /// 0.
    /// </summary>
    protected int curFrame = -1;
    protected float stateTime;
    /// <summary>
    /// Multiplies dt in update, on top of the SpriteAnimation's own speed.
    /// </summary>
    protected float speed = 1f;

    public AnimatorSystem(Transform spriteTransform)
    {
        setTransform(spriteTransform);
    }

    public bool init(BaseGameEntity owner)
    {
        this.owner = owner;
        return true;
    }

    // frames NAME_0000, NAME_0001...; or the single frame NAME when the atlas has no such animation
    public static SpriteAnimation createSpriteAnimation(string name, SpriteInfo spriteInfo, float frameDuration, int defaultFrameRate)
    {
        List<string> frameNames;
        SpriteInfo.AnimationInfo animInfo;
        if (spriteInfo.animationsDic.TryGetValue(name, out animInfo) && animInfo.frameNames.Count > 0)
        {
            frameNames = animInfo.frameNames;
        }
        else
        {
            frameNames = new List<string> { name };
        }

        KeyFrame[] keyFrames = new KeyFrame[frameNames.Count];
        for (int i = 0; i < keyFrames.Length; i++)
        {
            keyFrames[i].sprite = SpriteCache.Instance.spriteFrameByName(frameNames[i], spriteInfo.fileName);
        }

        // A non-positive frameDuration falls back to the frame rate: 30 gives 1/30 s a frame.
        return new SpriteAnimation(frameDuration > 0f ? frameDuration : 1f / defaultFrameRate, keyFrames);
    }

    public void setTransform(Transform spriteTransform)
    {
        this.spriteTransform = spriteTransform;
        spriteRenderer = spriteTransform != null ? spriteTransform.GetComponent<SpriteRenderer>() : null;
    }

    public void setAnim(string animName, int animationMode = 0)
    {
        this.animName = animName;
        this.animationMode = animationMode;
        curAnim = animations[animName][0];
        allowUpdate = true;
        curFrame = -1;
        stateTime = 0;
    }

    public void setSpeed(float speed)
    {
        this.speed = speed;
    }

    public void setStateTime(float stateTime)
    {
        this.stateTime = stateTime;
        // Makes the next updateNow reapply the frame at the new time.
        curFrame = -1;
    }

    public void setAllowUpdate(bool allowUpdate)
    {
        this.allowUpdate = allowUpdate;
    }

    // so equal entities don't move together
    public void rndStartStateTime(float maxSec)
    {
        setStateTime(UnityEngine.Random.Range(0f, maxSec));
    }

    public void update(float dt)
    {
        if (!allowUpdate || curAnim == null)
        {
            return;
        }
        stateTime += dt * speed;
        updateNow();
    }

    public void updateNow()
    {
        // Unlike update, ignores allowUpdate, so it can show the current frame of a paused
        // animation.
        if (curAnim == null)
        {
            return;
        }

        int frame = curAnim.getKeyFrameIndex(stateTime, animationMode == ANIMATION_MODE_LOOP);
        // Events fire once per frame change: a looping one-frame animation fires them only after a
        // reset, and a finished one-shot animation stays on its last frame without firing again.
        if (frame == curFrame)
        {
            return;
        }
        curFrame = frame;

        KeyFrame keyFrame = curAnim.keyFrames[frame];
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = keyFrame.sprite;
        }
        if (keyFrame.events != null)
        {
            for (int i = 0; i < keyFrame.events.Count; i++)
            {
                keyFrame.events[i]();
            }
        }
    }

    public void scheduleUpdate()
    {
        BattleBatchUpdate batchUpdate = Singleton<BattleBatchUpdate>.Instance;
        if (batchUpdate != null)
        {
            batchUpdate.getAnimationBBU().add(this);
        }
    }

    public void finalize()
    {
        BattleBatchUpdate batchUpdate = Singleton<BattleBatchUpdate>.Instance;
        if (batchUpdate != null)
        {
            batchUpdate.getAnimationBBU().remove(this);
        }
        // Clearing curAnim makes update and updateNow return at once until setAnim runs again.
        allowUpdate = false;
        curAnim = null;
        curFrame = -1;
        stateTime = 0;
        owner = null;
    }
}
