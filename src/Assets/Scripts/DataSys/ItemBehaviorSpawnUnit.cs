/*
 * Unit-spawn effect. use checks for enough empty population for UnitCount units of the item's unit
 * model. It then instantiates them into the attack units with fresh ids, sets population to the
 * units' total housing and sends UseItem. The TimePlanner is built directly with -1 times and no
 * callback instead of through startTimer.
 */
using System.Collections.Generic;

public class ItemBehaviorSpawnUnit : ItemBehavior {
	private const double NO_END_TIME = -1;

	public ItemBehaviorSpawnUnit(Item item) : base(item) {
	}

	public override bool use() {
		UnitModel unitModel = BaseModel<UnitModel>.FindByName(_item._model.SummonUnit, _item._model.UnitLevel);
		int unitCount = _item._model.UnitCount;
		// For example, HousingSpace 2 with UnitCount 5 needs 10 empty population.
		if (!Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, unitModel.HousingSpace * unitCount)) {
			return false;
		}

		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		AvaliableUnitsForAttackSys units = player.getAttackAvaliableUnitsSys();
		for (int i = 0; i < unitCount; i++) {
			int unitID = AdminID.getNextValidID();
			units.instantiateUnit(unitID, unitModel.TID, unitModel.Level, false);
			_affectedEntitiesID.Add(unitID);
		}
		// Sets population to the total housing of all attack units rather than adding the new
		// units' amount.
		player.getResourceM().setCurrentValue(EResource.POBLATION, units.getHousingSpaceAllUnits());

		_timePlanner = new TimePlanner(_item.getID(), NO_END_TIME, NO_END_TIME, null);
		sendUseItem();
		return true;
	}

	public override void loadFromJson(IList<int> entitiesIDs, double completeTimeSec) {
		base.loadFromJson(entitiesIDs, completeTimeSec);
		// The restored planner takes the saved completion time as its first time value; the end
		// stays -1.
		_timePlanner = new TimePlanner(_item.getID(), completeTimeSec, NO_END_TIME, null);
	}
}
