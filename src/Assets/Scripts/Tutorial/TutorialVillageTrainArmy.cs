/*
 * Tutorial step that walks the player through collecting a caravan and training one unit, tracked
 * by the State enum. A talk comes before each phase. onTalkFinished moves from the caravan talk to
 * an arrow on the first caravan, and from the training talk to a hand over the barrack. Update
 * polls each frame: the caravan count falling starts the training talk, and selecting the barrack
 * opens its buttons with an arrow and floating text on the train button. A rise in queued units
 * ends the step, while deselecting the barrack during training returns to the hand prompt.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialVillageTrainArmy : TutorialVillageStep
{
	private const string TRAIN_BUTTON = "TrainUnitButton";

	private enum State
	{
		NONE,
		TALK_COLLECT_CARAVAN,
		COLLECT_CARAVAN,
		TALK_TRAIN_ARMY,
		SELECT_BARRACK,
		TRAIN_UNIT
	}

	[Header( "Arrow Barrack dialog" )]
	public Vector3 _arrowPosOnBarbarianButton = Vector3.zero;
	public Vector3 _arrowPosOnFinishNowButton = Vector3.zero;
	public Vector3 _posTextBarbarianButtonOffset = Vector3.zero;

	[Header( "Hand Barrack" )]
	public Vector3 _handScreenOffsetOnBarrackOffset = Vector3.zero;

	/// <summary>
	/// NONE before the start and after finishing, which keeps Update idle. Update also ignores the
	/// talk states; those advance only through onTalkFinished.
	/// </summary>
	private State _state = State.NONE;
	/// <summary>
	/// Caravan count at the start. The collect phase ends when the count falls below it or reaches
	/// zero. Example: start 2, collect one, 1 &lt; 2, go on. Starting at 0 ends the phase on the
	/// first Update.
	/// </summary>
	private int _caravansToCollect;
	private Building _barrack;
	private int _unitsQueued;

	public void startTrainArmy()
	{
		if (waitForVillage(startTrainArmy))
		{
			return;
		}

		enabled = true;
		showGUIObject("GoldCounter");
		showGUIObject("GemsCounter");
		showGUIObject("FoodCounter");
		showGUIObject("PoblationCounter");

		_caravansToCollect = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getNumCaravans();
		_state = State.TALK_COLLECT_CARAVAN;
		startTalk(TutorialEventModel.VILLAGE_OLD_GUY_1_COLLECT_CARAVAN);
	}

	protected override void onTalkFinished()
	{
		if (_state == State.TALK_COLLECT_CARAVAN)
		{
			startCollectCaravan();
		}
		else if (_state == State.TALK_TRAIN_ARMY)
		{
			startSelectBarrack();
		}
	}

	private void startCollectCaravan()
	{
		_state = State.COLLECT_CARAVAN;
		Caravan caravan = getFirstCaravan();
		// With no occupied slot no arrow appears, but Update still advances once the count
		// condition holds.
		if (caravan != null)
		{
			_tutDir.setArrowWorldPosition(caravan.transform.position);
			_tutDir.showArrowWorld(true);
		}
	}

	private void startTalkTrainArmy()
	{
		_tutDir.showArrowWorld(false, 0, true);
		_state = State.TALK_TRAIN_ARMY;
		startTalk(TutorialEventModel.VILLAGE_OLD_GUY_2_TRAIN_ARMY);
	}

	private void startSelectBarrack()
	{
		_state = State.SELECT_BARRACK;
		// Requires at least one barrack; the first listed is used.
		_barrack = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0];
		// Hides any arrow and floating text at once, because this is also re-entered when the
		// barrack is deselected during training.
		_tutDir.setArrowFollow(false, null, Vector3.zero);
		_tutDir.showArrow(false, 0, true);
		_tutDir.showFloatingText(false, 0, true);
		_tutDir.setHandScreenPosition(getScreenPosition(_barrack) + _handScreenOffsetOnBarrackOffset);
		_tutDir.startHandScreenAnimation();
		_tutDir.showHandScreen(true);
	}

	private void startTrainUnit()
	{
		_state = State.TRAIN_UNIT;
		_tutDir.showHandScreen(false);
		// Baseline taken when the barrack is selected, so only units queued after this point
		// finish the step.
		_unitsQueued = getUnitsQueued();

		Singleton<GUIManager>.Instance.showButtons(_barrack, true);
		_tutDir.setArrowFollow(true, TRAIN_BUTTON, _arrowPosOnBarbarianButton);
		_tutDir.showArrow(true);

		TutorialEventModel ev_model = TutorialEventModel.FindByName(TutorialEventModel.VILLAGE_OLD_GUY_2_TRAIN_ARMY, 1);
		_tutDir.setFloatingTextText(TextModel.findByNameAndReplaceLbs(ev_model.TutorialText1));
		// Needs an active object named TrainUnitButton at this point, after showButtons above.
		_tutDir.setFloatingTextPosition(GameObject.Find(TRAIN_BUTTON).transform.position + _posTextBarbarianButtonOffset);
		_tutDir.showFloatingText(true);
	}

	void Update()
	{
		switch (_state)
		{
			case State.COLLECT_CARAVAN:
				int caravans = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getNumCaravans();
				if (caravans == 0 || caravans < _caravansToCollect)
				{
					startTalkTrainArmy();
				}
				break;
			case State.SELECT_BARRACK:
				if (_barrack.getController().isSelected())
				{
					startTrainUnit();
				}
				else
				{
					// The hand follows the barrack's screen position every frame until it is
					// selected.
					_tutDir.setHandScreenPosition(getScreenPosition(_barrack) + _handScreenOffsetOnBarrackOffset);
				}
				break;
			case State.TRAIN_UNIT:
				int queued = getUnitsQueued();
				// Compared with the previous frame's count, so any increase finishes the step and
				// a drop just becomes the new baseline.
				if (queued > _unitsQueued)
				{
					_state = State.NONE;
					_tutDir.setArrowFollow(false, null, Vector3.zero);
					_tutDir.showArrow(false, 0, true);
					_tutDir.showFloatingText(false, 0, true);
					_tutDir.onFinishTrainArmy();
					// Leaves the switch and skips the baseline update below.
					break;
				}
				_unitsQueued = queued;
				if (!_barrack.getController().isSelected())
				{
					startSelectBarrack();
				}
				break;
		}
	}

	private int getUnitsQueued()
	{
		Productions.UnitProduction production = Singleton<UnitProductionManager>.Instance.getProduction(_barrack.getID()) as Productions.UnitProduction;
		// Returns 0 when there is no production or it is not a unit production.
		return production == null ? 0 : production.getUnitInfoController().getCount();
	}

	private Caravan getFirstCaravan()
	{
		List<CaravanSlot> slots = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravanSlots();
		for (int i = 0; i < slots.Count; i++)
		{
			// Returns the caravan of the first occupied slot in list order.
			if (slots[i].occupy)
			{
				return slots[i].caravan;
			}
		}
		return null;
	}

	public void finishAllTutorial()
	{
		_state = State.NONE;
		enabled = false;
	}
}
