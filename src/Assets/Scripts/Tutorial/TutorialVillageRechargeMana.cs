using UnityEngine;

/// <summary>
/// Village tutorial, recharge mana: the old guy asks to recharge the mana spent in the battle, with an arrow on the
/// spell house, until its mana production starts.
/// </summary>
public class TutorialVillageRechargeMana : TutorialVillageStep
{
	[Header( "Arrow Spell house" )]
	public Vector3 _arrowRechargeManaPosOffset = Vector3.zero;
	public Vector3 _arrowRechargeManaMovOffset = Vector3.zero;

	private Building _spellHouse;

	public void startRechargeMana()
	{
		if (waitForVillage(startRechargeMana))
		{
			return;
		}

		enabled = true;
		showGUIObject("ManaCounter");

		_spellHouse = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];

		_tutDir.showOldGuyImage(true);
		_tutDir.showTextBox(true);
		_tutDir.showText(true);
		_tutDir.setText(TutorialEventModel.VILLAGE_OLD_GUY_3_RECHARGE_MANA, 0, false);

		if (_arrowRechargeManaMovOffset.x != 0 || _arrowRechargeManaMovOffset.y != 0)
		{
			_tutDir.setArrowScreenMovement((Vector2)_arrowRechargeManaMovOffset);
		}
		_tutDir.setArrowPosition(getScreenPosition(_spellHouse) + _arrowRechargeManaPosOffset);
		_tutDir.showArrow(true);
	}

	void Update()
	{
		if (_spellHouse == null)
		{
			return;
		}

		if (Singleton<UnitProductionManager>.Instance.isProductionOn(_spellHouse.getID()))
		{
			_spellHouse = null;
			_tutDir.onFinishRechargeMana();
		}
		else
		{
			_tutDir.setArrowPosition(getScreenPosition(_spellHouse) + _arrowRechargeManaPosOffset);
		}
	}

	public void finishAllTutorial()
	{
		_spellHouse = null;
		enabled = false;
	}
}
