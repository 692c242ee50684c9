using UnityEngine;

/// <summary>
/// A popup that fills itself with fresh data every time it is shown. It registers itself with the GUIManager
/// (the battle log as the attack history, the others as plain popups).
/// </summary>
public class GUIDialog : GUIElement
{
    protected override void Awake()
    {
        base.Awake();

        GUIBattleLogDialog attackHistory = this as GUIBattleLogDialog;
        if (attackHistory != null)
        {
            _GUIManager.setAttackHistory(attackHistory);
        }
        else
        {
            _GUIManager.addGUIElement(this);
        }
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        updateData();
    }

    /// <summary>
    /// Hides the dialog after delaySec seconds, at once when it is 0.
    /// </summary>
    public void hide(float delaySec)
    {
        if (delaySec > 0f)
        {
            Invoke("hide", delaySec);
        }
        else
        {
            hide();
        }
    }

    public virtual void updateData()
    {
    }

    protected void OnDisable()
    {
        _GUIManager.checkSomePopUpOpen(this);
    }
}
