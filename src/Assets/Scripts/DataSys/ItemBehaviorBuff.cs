/*
 * use starts a timer of BuffDurationH hours from now and sends UseItem. loadFromJson restarts the
 * timer for the saved end time.
 */
using System.Collections.Generic;

/// <summary>
/// A buff item (ActivateBuff, BuffValuePercentage): active for BuffDurationH hours.
/// </summary>
public class ItemBehaviorBuff : ItemBehavior {
	public ItemBehaviorBuff(Item item) : base(item) {
	}

	public override bool use() {
		double totalTimeSec = getTotalTimeSec();
		startTimer(AdminID.getNextValidID(), totalTimeSec, SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + totalTimeSec);
		sendUseItem();
		return true;
	}

	public override void loadFromJson(IList<int> entitiesIDs, double completeTimeSec) {
		base.loadFromJson(entitiesIDs, completeTimeSec);
		startTimer(AdminID.getNextValidID(), getTotalTimeSec(), completeTimeSec);
	}

	private double getTotalTimeSec() {
		// Hours to seconds: 2 hours gives 7200.
		return _item._model.BuffDurationH * SEC_PER_HOUR;
	}
}
