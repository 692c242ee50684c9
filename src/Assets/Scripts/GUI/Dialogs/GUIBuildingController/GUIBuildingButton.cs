/*
 * Base building-bar button; by default a click passes the button itself, with its _dialogName, to
 * GUIManager.showBuildingDialog.
 */
using UnityEngine;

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
