using UnityEngine;
using TMPro;

/// <summary>
/// A dialog about a building (its info, its upgrade...) or about the battle that ended. When it goes away, the
/// buttons of the selected building come back.
/// </summary>
public class GUIBuildingDialog : GUIElement
{
    protected TextMeshProUGUI _headerText;

    protected override void Awake()
    {
        base.Awake();
        _headerText = transform.Find("Dialog/Header/Text").GetComponent<TextMeshProUGUI>();
    }

    void OnDisable()
    {
        onDisable();
    }

    protected virtual void onDisable()
    {
        _GUIManager.hideDialog();
    }
}
