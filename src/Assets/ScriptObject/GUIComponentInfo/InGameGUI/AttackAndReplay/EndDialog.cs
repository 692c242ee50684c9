/*
 * The battle end dialog. On wake it finds its star counter, loot and troops-lost children and
 * registers itself with the attack GUI manager. When opened, updateData plays a win or loss effect
 * and fills the stars, damage, header, loot and troops from the battle info. Its button leaves the
 * battle only once: home after a replay, back to the map otherwise.
 */
using UnityEngine;

public class EndDialog : GUIBuildingDialog
{
	private StarsCounter _damageAndStars;

	private EndDialogLoot _loot;

    private EndDialogTroopLost _troop;

	private bool _clicked;

	protected override void Awake()
	{
		base.Awake();
		Transform transform = base.transform.Find("Dialog/Content/StarCounter");
		// The child parts are set up only when a StarCounter child exists, while updateData calls
		// the loot and troop parts without a check, so it depends on that child being present.
		if (transform != null)
		{
            this._damageAndStars = transform.GetComponent<StarsCounter>();
			this._damageAndStars.init();
			this._loot = base.GetComponentInChildren<EndDialogLoot>();
			this._loot.init();
			this._troop = base.GetComponentInChildren<EndDialogTroopLost>();
			this._troop.init();
			this._loot = base.GetComponentInChildren<EndDialogLoot>();
			this._loot.init();
		}
		Singleton<AttackGUIManager>.Instance.setEndDialog(this);
	}

    public virtual void updateData()
	{
		AttackManager attackManager = Singleton<BattleMap>.Instance.getAttackManager();
        BattleInfo battleInfo = attackManager.getBattleController().getBattleInfo();
        int curStars = battleInfo.getCurStars();
        // Any star counts as a win: one or more stars plays WinBattle and gives a green victory
        // header, and zero stars plays LostBattle and gives a red defeat header.
        if (curStars > 0)
        {
            Singleton<BattleMap>.Instance.addEffectAndPlay("WinBattle", 0, 0, 0, 0, 0);
        }
        else
        {
            Singleton<BattleMap>.Instance.addEffectAndPlay("LostBattle", 0, 0, 0, 0, 0);
        }
		int stars = battleInfo.getCurStars();
		float curPercentageDestroyed = battleInfo.getCurPercentageDestroyed();
		if (this._damageAndStars)
		{
			this._damageAndStars.updateData(stars, curPercentageDestroyed);
		}
		this._headerText = base.transform.Find("Dialog/Header/Text").GetComponent<TMPro.TextMeshProUGUI>();
		if (stars > 0)
		{
            this._headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_VICTORY);
            // The RGB values 115, 225 and 88 are divided by 255 into the 0 to 1 range the colour
            // expects.
            this._headerText.color = new Vector4(115f / 255f, 225f / 255f, 88f / 255f, 1f);
		}
		else
		{
            this._headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_DEFEAT);
			this._headerText.color = Color.red;
		}
        this._loot.updateData(battleInfo);
		this._troop.updateData(attackManager);
		base.transform.Find("Dialog/Footer/Exit/Text").GetComponent<TMPro.TextMeshProUGUI>().text = "Return Home";
	}

	public void clickInButton()
	{
        // To solve problem multiple click by the user, sometimes the UserButton interactable flag is not enough
		if (this._clicked == true)
			return;
        this._clicked = true;

		hide();
		if (Singleton<SceneManager>.Instance.isReplay())
		{
			Singleton<AttackGUIManager>.Instance.goHome();
		}
		else
		{
			Singleton<AttackGUIManager>.Instance.returnMap();
		}
	}
}
