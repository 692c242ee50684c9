/*
 * Keeps, for each animation name, an array of sprite animations indexed by orientation, and
 * switches the current animation and sprite facing for a battle-map unit. Loaded animations go
 * into a static cache keyed by the combined unit/anim/level/dir string, so later loads of the same
 * key clone the cached one instead of rebuilding it. West has no separate animation: asking for it
 * rotates the sprite 180 degrees about Y and plays the east animation. init must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitAnimatorSystem : AnimatorSystem {
    public Utils.Orientation orientation;

    public UnitAnimatorSystem(Transform spriteTransform) : base(spriteTransform) { }

    static Quaternion flipLeft = Quaternion.Euler(0, 0, 0);
    static Quaternion flipRight = Quaternion.Euler(0, 180, 0);

    // store animations in order to not create them from scratch when do a unit clone
    static Dictionary<string, SpriteAnimation> unitAnimCache = new Dictionary<string, SpriteAnimation>();

    public bool init(BattleMapGameEntity owner) {
        base.init(owner);
        // A unit starts facing east.
        orientation = Utils.Orientation.Or_E;
        return true;
    }

    public bool loadAnimation(string unitName_anim_lvl_dir, string animStr, Utils.Orientation or, SpriteInfo spriteInfo, int numOrientations)
    {
        SpriteAnimation unitAnim = null;
        if (unitAnimCache.TryGetValue(unitName_anim_lvl_dir, out unitAnim))
        {
            unitAnim = unitAnim.clone();
        }else
        {
            unitAnim = AnimatorSystem.createSpriteAnimation(unitName_anim_lvl_dir, spriteInfo, frameDuration: 0.2f, defaultFrameRate: 60);
            unitAnimCache.Add(unitName_anim_lvl_dir, unitAnim);
        }

        // The orientation array is sized by numOrientations on the first load of a name. Later
        // loads reuse that array, so or must be below its length.
        if(animations.ContainsKey(animStr))
        {
            animations[animStr][(int)or] = unitAnim;
        }else
        {
            var animArray = new SpriteAnimation[numOrientations];
            animArray[(int)or] = unitAnim;
            animations.Add(animStr, animArray);
        }

        return true;
    }

    public void setActionFrames(string animStr, Utils.Orientation or, int frame, IList<Action> actions) {
        KeyFrame[] keyframes = animations[animStr][(int)or].keyFrames;
        // A frame past the end is logged and its actions go to the last keyframe instead. For
        // example, with 6 keyframes, frame 8 lands on index 5.
        if (keyframes.Length <= frame){
            Debug.LogError(animStr + " for " + or + " frame " +  frame +"outside range ("+ keyframes.Length + "), check the animation excel");
            keyframes[keyframes.Length - 1].events = actions;
        }
        else{
            keyframes[frame].events = actions;
        }
    }
    public int getNumFrames(string animStr, Utils.Orientation or) {
        return animations[animStr][(int)or].keyFrames.Length;
    }

    // set attack, spell, strong_attack... anim
    public void setAnim(string animName, Utils.Orientation or, int animationMode=0)
    {
        // Only east and west change the rotation. Any other orientation keeps whatever flip was
        // set before.
        if (or == Utils.Orientation.Or_W) {
			spriteTransform.rotation = flipRight;
            or = Utils.Orientation.Or_E;
        }
        else if (or == Utils.Orientation.Or_E) {
            spriteTransform.rotation = flipLeft;
        }

        this.animName = animName;
        curAnim = animations[animName][(int)or];
        this.animationMode = animationMode;

        this.orientation = or;
        allowUpdate = true;
        // needed extra check (for Time.time frame mode) because is very slow
        curFrame = -1;
        // Play the animation from the begining
        stateTime = 0;
    }
    /// <summary>
    /// Keeps the stored orientation and rotation and restarts playback from the beginning.
    /// </summary>
    public void setAnim(string animName, int animationMode=0)
    {
        this.animName = animName;
        this.animationMode = animationMode;

        // set the same anim looking at the current orientation
        curAnim = animations[animName][(int)orientation];

        allowUpdate = true;
        // needed extra check (for Time.time frame mode) because is very slow
        curFrame = -1;
        // Play the animation from the begining
        stateTime = 0;
    }

    /// <summary>
    /// Changes only the facing. The current animation name and playback position (stateTime and
    /// curFrame) are kept.
    /// </summary>
    public void setAnim(Utils.Orientation or, int animationMode=0)
    {
        switch (or){
            case Utils.Orientation.Or_W:
                spriteTransform.rotation = flipRight;
                or = Utils.Orientation.Or_E;
                break;
            case Utils.Orientation.Or_E:
                spriteTransform.rotation = flipLeft;
                break;
        }

        curAnim = animations[animName][(int)or];
        this.orientation = or;
        this.animationMode = animationMode;
    }

    public float getAnimDurationSec(string animName, Utils.Orientation or)
    {
        // The duration is divided by speed. For example, 1.2 s at speed 2 gives 0.6 s.
        return (animations[animName][(int)or].getDuration()*1.0f)/speed;
    }

    public float getAnimDurationUntilFrame(short frame, string animName, Utils.Orientation or)
    {
        return (animations[animName][(int)or].getDurationUntil(frame) * 1.0f) / speed;
    }

    public float getAnimSpeed(string animName, Utils.Orientation or)
    {
        return animations[animName][(int)or].getSpeed();
    }

    public void setAnimSpeed(float speed, string animName, Utils.Orientation or)
    {
        animations[animName][(int)or].setSpeed(speed);
    }
    public void setAnimSpeedAllOr(float speed, string animName)
    {
        // Only these five orientation entries are updated. West is stored under east, so it is
        // covered by the east entry.
        animations[animName][(int)Utils.Orientation.Or_N].setSpeed(speed);
        animations[animName][(int)Utils.Orientation.Or_NE].setSpeed(speed);
        animations[animName][(int)Utils.Orientation.Or_E].setSpeed(speed);
        animations[animName][(int)Utils.Orientation.Or_SE].setSpeed(speed);
        animations[animName][(int)Utils.Orientation.Or_S].setSpeed(speed);
    }
}
