/*
 * Frame list with a fixed frame duration and a speed factor, mapping elapsed time to a key-frame
 * index and frame counts to durations.
 */
using UnityEngine;

public class SpriteAnimation
{
    public KeyFrame[] keyFrames;
    private float _frameDuration;
    private float _speed = 1f;

    public SpriteAnimation(float frameDuration, KeyFrame[] keyFrames)
    {
        _frameDuration = frameDuration;
        this.keyFrames = keyFrames;
    }

    public SpriteAnimation clone()
    {
        // Array.Clone copies the array, not what its elements refer to.
        SpriteAnimation copy = new SpriteAnimation(_frameDuration, (KeyFrame[])keyFrames.Clone());
        copy._speed = _speed;
        return copy;
    }

    public float getDuration()
    {
        return keyFrames.Length * _frameDuration / _speed;
    }

    public float getDurationUntil(short frame)
    {
        return frame * _frameDuration / _speed;
    }

    public float getSpeed()
    {
        return _speed;
    }

    public void setSpeed(float speed)
    {
        _speed = speed;
    }

    public int getKeyFrameIndex(float stateTime, bool looping)
    {
        // With 0.1 s frames and 4 frames, stateTime 0.55 gives 5: looping yields 1, one-shot
        // clamps to 3.
        int frame = (int)(stateTime * _speed / _frameDuration);
        if (looping)
        {
            frame %= keyFrames.Length;
        }
        else if (frame >= keyFrames.Length)
        {
            frame = keyFrames.Length - 1;
        }
        // A negative stateTime can leave a negative remainder, which this clamps to 0.
        return Mathf.Max(0, frame);
    }
}
