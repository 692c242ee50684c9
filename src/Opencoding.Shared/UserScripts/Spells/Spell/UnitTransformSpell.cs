/// <summary>
/// On init, creates an AOEMaxCount that sends Msg_TransformTo, capped at MaxUnits, with a trigger
/// profile built from the model's team, entity, timing and radius fields. The trigger's removal
/// event is routed to onRemoveTriggerHandler.
/// </summary>
public class UnitTransformSpell : Spell
{
	public UnitTransformSpell()
	{
	}

	public override bool init(BattleMap world, SpellModel spellModel, Point centerCell)
	{
		base.init(world, spellModel, centerCell);
		AOEMaxCount aoe = new AOEMaxCount(this, new GameTrigger.TriggerProfile(spellModel.AffectTeam, spellModel.AffectEntities, spellModel.Shared, spellModel.TID, spellModel.TriggerTargetPerSec, spellModel.StartDelay, spellModel.DurationActive, spellModel.Radius, centerCell), MessageType.Msg_TransformTo, spellModel, centerCell, spellModel.MaxUnits);
		aoe.gameTrigger.OnRemoveTrigger += new RemoveTrigger(onRemoveTriggerHandler);
		return true;
	}
}
