/*
 * General dialog. On Awake it registers with GUIManager, as the attack history if it is a
 * GUIBattleLogDialog and as a plain element otherwise. show refreshes content through updateData
 * after activating.
 */
using UnityEngine;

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

    public void hide(float delaySec)
    {
        if (delaySec > 0f)
        {
            // Invoke by name calls the parameterless hide once the delay has passed.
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
