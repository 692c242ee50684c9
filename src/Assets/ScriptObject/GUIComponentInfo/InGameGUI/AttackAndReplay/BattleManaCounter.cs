/*
 * Shows the attacker's mana as text and as a fill bar, driven by the attack items' mana change
 * event.
 */
using UnityEngine;

public class BattleManaCounter : MonoBehaviour
{
	private TMPro.TextMeshProUGUI _textAmount;

	private AttackItems _attackItems;

	private UnityEngine.UI.Image _bar;

	private void Awake()
	{
		this._attackItems = Singleton<BattleMap>.Instance.getAttackManager().getAttackItems();
        this._textAmount = base.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();
        this._bar = base.transform.Find("Bar").GetComponent<UnityEngine.UI.Image>();
        // Only in an attack scene is the counter subscribed and filled; otherwise the text and bar
        // keep whatever they were authored with.
        if (Singleton<SceneManager>.Instance.isAttack())
        {
            this._attackItems.OnUpdateManaCounter += new ManaChanged(this.updateCounter);
            this.updateCounter(this._attackItems.getCurrentMana());
        }
	}

	/// <summary>
	/// Example: 30 mana of a total of 120 shows "30/120" and fills the bar to 0.25; the float cast
	/// avoids integer division.
	/// </summary>
	private void updateCounter(int mana)
	{
        this._textAmount.text = mana.ToString() + "/" + this._attackItems.getTotalMana();

        this._bar.fillAmount = (float)mana / this._attackItems.getTotalMana();
    }

	private void OnDestroy()
	{
		if (this._attackItems != null)
        {
            this._attackItems.OnUpdateManaCounter -= new ManaChanged(this.updateCounter);
        }
	}
}
