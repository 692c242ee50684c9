/*
 * Loads one building animation under a name, cut to at most frameCount frames, and can start it at
 * a given frame.
 */
using UnityEngine;

public class BuildingAnimatorSystem : AnimatorSystem
{
    public BuildingAnimatorSystem(Transform spriteTransform) : base(spriteTransform) { }

    public bool loadAnimation(string buildingName_anim, string buildingAnim, SpriteInfo spInfo, float delay, short frameCount, short startFrame)
    {
        SpriteAnimation anim = AnimatorSystem.createSpriteAnimation(buildingName_anim, spInfo, frameDuration: delay, defaultFrameRate: Constants.FRAME_RATE);
        if (anim.keyFrames.Length > frameCount)
        {
            KeyFrame[] keyFrames = new KeyFrame[frameCount];
            System.Array.Copy(anim.keyFrames, keyFrames, frameCount);
            anim.keyFrames = keyFrames;
        }

        animations[buildingAnim] = new SpriteAnimation[] { anim };

        if (startFrame >= 0)
        {
            // startFrame 3 with a 0.1 s delay sets stateTime to 0.3; a later setAnim resets it to
            // 0.
            setStateTime(anim.getDurationUntil(startFrame));
        }
        return true;
    }
}
