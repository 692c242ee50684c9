/*
 * Tutorial step that points the player at the spell house until mana starts brewing.
 * startRechargeMana records the first spell house and its current brewing count, then shows text
 * and an arrow over it. Update follows selection: the arrow moves onto the train-mana button while
 * the house is selected and back over the building otherwise. The step ends when the brewing count
 * rises above the value seen on the previous frame.
 */
using UnityEngine;

public class TutorialVillageRechargeMana : TutorialVillageStep
{
	private const string TRAIN_MANA_BUTTON = "TrainManaButton";

	[Header( "Arrow Spell house" )]
	public Vector3 _arrowRechargeManaPosOffset = Vector3.zero;
	public Vector3 _arrowRechargeManaMovOffset = Vector3.zero;

	private Building _spellHouse;
	private int _manaBrewing;
	private bool _buttonShown;

	public void startRechargeMana()
	{
		if (waitForVillage(startRechargeMana))
		{
			return;
		}

		enabled = true;
		showGUIObject("ManaCounter");

		// Requires at least one spell house on the map; the first one listed is used.
		_spellHouse = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
		_manaBrewing = getManaBrewing();
		_buttonShown = false;

		_tutDir.showOldGuyImage(true);
		_tutDir.showTextBox(true);
		_tutDir.showText(true);
		_tutDir.setText(TutorialEventModel.VILLAGE_OLD_GUY_3_RECHARGE_MANA, 0, false);

		// A zero movement offset leaves the arrow's current screen movement unchanged.
		if (_arrowRechargeManaMovOffset.x != 0 || _arrowRechargeManaMovOffset.y != 0)
		{
			_tutDir.setArrowScreenMovement((Vector2)_arrowRechargeManaMovOffset);
		}
		_tutDir.setArrowPosition(getScreenPosition(_spellHouse) + _arrowRechargeManaPosOffset);
		_tutDir.showArrow(true);
	}

	void Update()
	{
		// _spellHouse also serves as the active flag: it is null before the start and after
		// finishing, which keeps Update idle.
		if (_spellHouse == null)
		{
			return;
		}

		int brewing = getManaBrewing();
		// Compared with the previous frame's count, which is then stored, so any increase finishes
		// the step and a drop only lowers the baseline. Example: 2 then 3 finishes; 2 then 1
		// stores 1.
		if (brewing > _manaBrewing)
		{
			_spellHouse = null;
			_tutDir.setArrowFollow(false, null, Vector3.zero);
			_tutDir.onFinishRechargeMana();
			return;
		}
		_manaBrewing = brewing;
		if (_spellHouse.getController().isSelected())
		{
			// _buttonShown makes showButtons and the follow call happen once per selection instead
			// of every frame.
			if (!_buttonShown)
			{
				_buttonShown = true;
				Singleton<GUIManager>.Instance.showButtons(_spellHouse, true);
				_tutDir.setArrowFollow(true, TRAIN_MANA_BUTTON, _arrowRechargeManaPosOffset);
			}
		}
		else
		{
			if (_buttonShown)
			{
				_buttonShown = false;
				_tutDir.setArrowFollow(false, null, Vector3.zero);
			}
			// The screen position is recomputed every frame so the arrow stays on the building if
			// the camera moves.
			_tutDir.setArrowPosition(getScreenPosition(_spellHouse) + _arrowRechargeManaPosOffset);
		}
	}

	private int getManaBrewing()
	{
		Productions.ResourceProduction production = Singleton<UnitProductionManager>.Instance.getProduction(_spellHouse.getID()) as Productions.ResourceProduction;
		// Returns 0 when there is no production or it is not a resource production.
		return production == null ? 0 : production.nResourceUnits;
	}

	public void finishAllTutorial()
	{
		_spellHouse = null;
		enabled = false;
	}
}
