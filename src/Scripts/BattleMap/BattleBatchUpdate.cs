using UnityEngine;

/// <summary>
/// What the battle map updates in batches each of its updates: the animations scheduled to it.
/// </summary>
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
