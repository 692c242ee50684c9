/*
 * Singleton that owns one AnimationBBU and forwards the per-frame update and clear to it.
 */
using UnityEngine;

public class BattleBatchUpdate : Singleton<BattleBatchUpdate>
{
    private AnimationBBU _animationBBU = new AnimationBBU();

    public AnimationBBU getAnimationBBU()
    {
        return _animationBBU;
    }

    public void update(float dt)
    {
        _animationBBU.update(dt);
    }

    public void clear()
    {
        _animationBBU.clear();
    }
}
