/*
 * Wraps a GameTrigger and, for each entity it catches, dispatches the configured message from the
 * spell to that entity. The trigger is removed after maxCount catches.
 */
using UnityEngine;

public class AOEMaxCount
{
	public GameTrigger gameTrigger;

	private Spell _spell;
	private MessageType _msg;
	private object _extraInfo;
	private int _maxCount;
	private int _count;

	public AOEMaxCount(Spell spell, GameTrigger.TriggerProfile profile, MessageType msg, SpellModel spellModel, Point cell, int maxCount)
	{
		_spell = spell;
		_msg = msg;
		_extraInfo = spellModel;
		_maxCount = maxCount;
		_count = 0;
		gameTrigger = new GameTrigger(spell.team.getTeamAction(), profile);
		gameTrigger.OnTrigger += onTrigger;
	}

	private void onTrigger(BattleMapGameEntity entity)
	{
		Singleton<MessageDispatcher>.Instance.DispatchMsg(0, _spell.getID(), entity.getID(), _msg, _extraInfo);
		_count++;
		// With maxCount 3 the third catch removes the trigger; with maxCount 0 or less the first
		// catch already does.
		if (_count >= _maxCount)
		{
			gameTrigger.remove();
		}
	}
}
