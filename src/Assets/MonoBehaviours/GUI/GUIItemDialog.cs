using UnityEngine;

/// <summary>
/// The inventory dialog ("ItemsDialog"), opened from the inventory button of the HUD.
/// </summary>
public class GUIItemDialog : GUIElement
{
    protected override void Awake()
    {
        base.Awake();
        _GUIManager.setItemDialog(this);
    }
}
