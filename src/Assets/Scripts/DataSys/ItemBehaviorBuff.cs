/*
 * Timed buff effect. use starts a timer of BuffDurationH hours. For buffs whose name starts with
 * BoostCollector, it records each collector building whose produced resource name appears in the
 * buff string and boosts them by BuffValuePercentage. finishEffect applies the negated percentage
 * to undo the boost. loadFromJson restores the saved ids and reapplies the boost using the saved
 * completion time.
 */
using System.Collections.Generic;

public class ItemBehaviorBuff : ItemBehavior {
	private const string BOOST_COLLECTOR = "BoostCollector";

	public ItemBehaviorBuff(Item item) : base(item) {
	}

	public override bool use() {
		double totalTimeSec = getTotalTimeSec();
		// The completion time is now plus the duration, so a 2-hour buff completes 7200 seconds
		// after nowSec.
		startTimer(AdminID.getNextValidID(), totalTimeSec, SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + totalTimeSec);
		string buff = _item._model.ActivateBuff;
		if (buff.StartsWith(BOOST_COLLECTOR)) {
			IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidings();
			for (int i = 0; i < buildings.Count; i++) {
				BuildingResource collector = buildings[i] as BuildingResource;
				// Matching is a substring test of the resource name inside the buff name.
				if (collector != null && collector.isBuildingCollector() && buff.Contains(collector.buildingModel.ProducesResource)) {
					_affectedEntitiesID.Add(collector.getID());
				}
			}
			boostCollectors(_item._model.BuffValuePercentage);
		}
		sendUseItem();
		return true;
	}

	public override void loadFromJson(IList<int> entitiesIDs, double completeTimeSec) {
		base.loadFromJson(entitiesIDs, completeTimeSec);
		startTimer(AdminID.getNextValidID(), getTotalTimeSec(), completeTimeSec);
		boostCollectors(_item._model.BuffValuePercentage);
	}

	protected override void finishEffect() {
		boostCollectors(-_item._model.BuffValuePercentage);
	}

	/// <summary>
	/// Ids that no longer resolve to a BuildingResource are skipped.
	/// </summary>
	private void boostCollectors(int percentage) {
		for (int i = 0; i < _affectedEntitiesID.Count; i++) {
			BuildingResource collector = Singleton<EntityManager>.Instance.getEntityFromID(_affectedEntitiesID[i]) as BuildingResource;
			if (collector != null) {
				collector.boost(percentage);
			}
		}
	}

	private double getTotalTimeSec() {
		// Converts hours to seconds, so 2 hours gives 7200.
		return _item._model.BuffDurationH * SEC_PER_HOUR;
	}
}
