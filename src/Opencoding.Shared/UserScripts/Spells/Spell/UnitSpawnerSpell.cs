/// <summary>
/// Spawns spellModel.MaxUnits units of the model named by Unit and UnitLevel at the center cell,
/// each under a fresh AdminID. It then schedules a Msg_TakeHitPoints of 99999 to each unit after
/// UnitDuration.
/// </summary>
public class UnitSpawnerSpell : Spell
{
	public UnitSpawnerSpell()
	{
	}

	public override bool init(BattleMap world, SpellModel spellModel, Point centerCell)
	{
		base.init(world, spellModel, centerCell);
		UnitModel unitModel = BaseModel<UnitModel>.FindByName(spellModel.Unit, spellModel.UnitLevel);
		for (int i = 0; i < spellModel.MaxUnits; i++)
		{
			int nextValidID = AdminID.getNextValidID();
			Unit unit = world.preSpawnUnitForBattle(unitModel, nextValidID);
			unit.spawn(centerCell);
			Singleton<MessageDispatcher>.Instance.DispatchMsg(spellModel.UnitDuration, 0, nextValidID, MessageType.Msg_TakeHitPoints, 99999);
		}
		return true;
	}
}
