/*
 * A floating text or image that rises _riseSpeed units per second and fades its alpha linearly to
 * zero over its lifetime, then sets done. init resets every field so pooled objects can be reused.
 * The owner calls update each frame and releases the element once done is set.
 */
using TMPro;
using UnityEngine;

public class FloatingElement : MonoBehaviour
{
    public float _riseSpeed = 0.3f;

    public bool done;
    public FloatingElementType type;

    private float _lifeTime;
    private float _elapsed;
    private Color _color;

    public void init(FloatingElementInfo info)
    {
        type = info.type;
        done = false;
        _lifeTime = info.lifeTime;
        _elapsed = 0;
        _color = info.color;

        transform.position = new Vector3(info.posX, info.posY, transform.position.z);
        transform.localScale = new Vector3(info.scale, info.scale, 1.0f);

        if (type == FloatingElementType.IMAGE)
        {
            GetComponent<SpriteRenderer>().sprite = info.sprite;
        }
        else
        {
            TextMeshPro text = GetComponent<TextMeshPro>();
            text.text = info.text;
            text.fontSize = info.fontSize;
        }
        setAlpha(1.0f);
    }

    public void update(float dt)
    {
        _elapsed += dt;
        transform.position += Vector3.up * (_riseSpeed * dt);
        // Example: lifetime 1 and elapsed 0.25 leave 0.75 of the base alpha.
        setAlpha(1.0f - Mathf.Clamp01(_elapsed / _lifeTime));

        // done stays true; this class never resets it itself.
        if (_elapsed >= _lifeTime)
        {
            done = true;
        }
    }

    private void setAlpha(float alpha)
    {
        Color color = _color;
        // Scales the given colour's alpha, so a translucent colour keeps its proportion as it
        // fades.
        color.a = _color.a * alpha;

        if (type == FloatingElementType.IMAGE)
        {
            GetComponent<SpriteRenderer>().color = color;
        }
        else
        {
            GetComponent<TextMeshPro>().color = color;
        }
    }
}
