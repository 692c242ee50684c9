using UnityEngine;

/// <summary>
/// A button of the selected building that opens one of the building dialogs (named as in GUIManager.Dialogs).
/// </summary>
public class GUIBuildingButton : MonoBehaviour
{
    public string _dialogName;

    public string getDialogName()
    {
        return _dialogName;
    }

    public virtual void clickInButton()
    {
        Singleton<GUIManager>.Instance.showBuildingDialog(this);
    }
}
