/*
 * Fades an Image's alpha from 1 to 0 or from 0 to 1 over a set time, keeping the red, green and
 * blue the colour had when the fade began. It can start itself in Awake.
 */
using UnityEngine;
using UnityEngine.UI;


public class GUIFade : MonoBehaviour
{
    public enum FADE
    {
        FADE_IN,
        FADE_OUT
    }

    public bool _fadeOnStart;
    public FADE _fadeTypeOnStart;
    public float _fadeTimeOnStart;
    Color _color;

    public Image _image;
    float _currentAlpha;
    float _alphaStart;
    float _alphaEnd;
    float _currentTime;
    float _totalTime;
    bool _fading;
    FADE _fade;

    void Awake()
    {
        if (_image == null)
        {
            _image = GetComponentInChildren<Image>();
        }

        if (_fadeOnStart)
        {
            startFading(_fadeTimeOnStart, _fadeTypeOnStart);
        }
    }

    public void startFading(float totalTime, FADE fade)
    {
        _totalTime = totalTime;
        _currentTime = 0;
        _fade = fade;

        if (fade == FADE.FADE_IN)
        {
            _alphaStart = 0;
            _alphaEnd = 1;
        }
        else
        {
            _alphaStart = 1;
            _alphaEnd = 0;
        }

        _fading = true;
        _color = _image.color;
    }
    void Update()
    {
        if (!_fading)
        {
            return;
        }

        _currentTime += Time.deltaTime;

        // Lerp clamps the ratio to 0..1: fading out over 2 seconds gives alpha 0.75 after 0.5
        // seconds and 0 from 2 seconds on, and a total of 0 makes the ratio infinite, so the alpha
        // jumps straight to the end.
        _currentAlpha = Mathf.Lerp(_alphaStart, _alphaEnd, _currentTime / _totalTime);
        _image.color = new Color(_color.r, _color.g, _color.b, _currentAlpha);
    }
}
