/*
 * Holds touch-style input data: positions, movement delta, timing, finger id, phase and tap count.
 */
using UnityEngine;

public struct MouseTouch
{
    public Vector2 deltaPosition;
    public float deltaTime;
    public int fingerId;
    public TouchPhase phase;
    public Vector2 position;
    public Vector2 rawPosition;
    public int tapCount;
}
