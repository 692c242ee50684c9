/*
 * Keeps a duplicate-free list of animators and advances all of them each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationBBU
{
    private List<AnimatorSystem> _animators = new List<AnimatorSystem>();
    private List<AnimatorSystem> _updating = new List<AnimatorSystem>();

    public void add(AnimatorSystem animator)
    {
        // Duplicates are ignored, so no animator is advanced twice in a frame.
        if (!_animators.Contains(animator))
        {
            _animators.Add(animator);
        }
    }

    public void remove(AnimatorSystem animator)
    {
        _animators.Remove(animator);
    }

    public void update(float dt)
    {
        // a frame event may remove animators while they update
        _updating.Clear();
        _updating.AddRange(_animators);
        // Animators added during the loop start next frame; ones removed during it still get this
        // frame's update.
        for (int i = 0; i < _updating.Count; i++)
        {
            _updating[i].update(dt);
        }
    }

    public void resetAnimatorsTime()
    {
        for (int i = 0; i < _animators.Count; i++)
        {
            _animators[i].setStateTime(0);
        }
    }

    public void clear()
    {
        _animators.Clear();
        _updating.Clear();
    }
}
