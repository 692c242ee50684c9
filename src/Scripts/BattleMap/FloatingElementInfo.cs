/*
 * Settings for one floating element; by default it is white, unscaled text at size 40 that lasts
 * one second.
 */
using UnityEngine;

public class FloatingElementInfo
{
    public FloatingElementType type = FloatingElementType.TEXT;
    public string text;
    public Sprite sprite;
    public float posX;
    public float posY;
    public float lifeTime = 1.0f;
    public int fontSize = 40;
    public float scale = 1.0f;
    public Color color = Color.white;
}
