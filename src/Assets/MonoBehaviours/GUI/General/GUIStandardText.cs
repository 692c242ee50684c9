using UnityEngine;
using TMPro;
/// <summary>
/// Simple component that only updates text
/// </summary>
public class GUIStandardText : MonoBehaviour {
    public TextMeshProUGUI _text;

    private void Awake()
    {
        _text = transform.Find("Text").GetComponentInChildren<TextMeshProUGUI>();
    }

    public void setText(string text)
    {
        if (_text != null)
        {
            _text.text = text;
        }
    }
}
