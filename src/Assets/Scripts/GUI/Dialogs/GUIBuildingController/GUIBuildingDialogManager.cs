/*
 * Gathers every GUIBuildingDialog below it, inactive ones included, and registers with GUIManager.
 * showDialog picks the dialog whose runtime class name equals the button's dialog name, so that
 * name must match a class name exactly. It returns false without showing anything when no entity
 * is given or no class matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIBuildingDialogManager : MonoBehaviour
{
    private List<GUIElement> _dialogs;

    void Awake()
    {
        _dialogs = new List<GUIElement>(GetComponentsInChildren<GUIBuildingDialog>(true));
        Singleton<GUIManager>.Instance.setGUIDialogManager(this);
    }

    public List<GUIElement> getAllDialogs()
    {
        return _dialogs;
    }

    public bool showDialog(GUIBuildingButton button, BattleMapGameEntity entity)
    {
        if (entity == null)
        {
            return false;
        }

        GUIElement dialog = getDialog(button.getDialogName());
        if (dialog == null)
        {
            return false;
        }

        dialog.show(true);
        return true;
    }

    private GUIElement getDialog(string dialogName)
    {
        for (int i = 0; i < _dialogs.Count; i++)
        {
            if (_dialogs[i].GetType().Name == dialogName)
            {
                return _dialogs[i];
            }
        }
        return null;
    }
}
