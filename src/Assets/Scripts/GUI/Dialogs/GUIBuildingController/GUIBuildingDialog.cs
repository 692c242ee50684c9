/*
 * Base building dialog: caches the header label in Awake and, whenever Unity disables it, lets
 * GUIManager hide the dialog through the overridable onDisable.
 */
using UnityEngine;
using TMPro;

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
