using UnityEngine;

/// <summary>
/// The key frames of a sprite animation, each one shown frameDuration seconds (divided by its speed).
/// </summary>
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

    /// <summary>
    /// A copy with its own key frames (and so its own frame events) and speed.
    /// </summary>
    public SpriteAnimation clone()
    {
        SpriteAnimation copy = new SpriteAnimation(_frameDuration, (KeyFrame[])keyFrames.Clone());
        copy._speed = _speed;
        return copy;
    }

    /// <summary>
    /// Seconds to play all the frames.
    /// </summary>
    public float getDuration()
    {
        return keyFrames.Length * _frameDuration / _speed;
    }

    /// <summary>
    /// Seconds from the start until the frame starts.
    /// </summary>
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

    /// <summary>
    /// The frame shown stateTime seconds after the start; the last one stays when it does not loop.
    /// </summary>
    public int getKeyFrameIndex(float stateTime, bool looping)
    {
        int frame = (int)(stateTime * _speed / _frameDuration);
        if (looping)
        {
            frame %= keyFrames.Length;
        }
        else if (frame >= keyFrames.Length)
        {
            frame = keyFrames.Length - 1;
        }
        return Mathf.Max(0, frame);
    }
}
