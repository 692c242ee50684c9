/*
 * Base for item effects: subclasses implement use and may override loadFromJson and finishEffect.
 * A timer started with startTimer calls onTimeFinish when it expires, which ends the effect and
 * removes the item from the player's active items. stop unregisters the timer and ends the effect
 * without that removal. sendUseItem sends UseItem with the item id as the first argument.
 */
using System.Collections.Generic;
using GarnoVik.Game;

public abstract class ItemBehavior : IItemBehavior {
	protected const int SEC_PER_HOUR = 3600;

	protected Item _item;
	protected TimePlanner _timePlanner;
	protected List<int> _affectedEntitiesID;

	protected ItemBehavior(Item item) {
		_item = item;
		_affectedEntitiesID = new List<int>();
	}

	public abstract bool use();

	/// <summary>
	/// Copies the saved ids, so later Adds leave the caller's list unchanged. completeTimeSec is
	/// left to subclasses.
	/// </summary>
	public virtual void loadFromJson(IList<int> entitiesIDs, double completeTimeSec) {
		_affectedEntitiesID = new List<int>(entitiesIDs);
	}

	public TimePlanner getTimePlanner() {
		return _timePlanner;
	}

	public virtual IList<int> getAffectedEntitiesID() {
		return _affectedEntitiesID;
	}

	public int getCategoryCost() {
		return _item._model.CategoryCost;
	}

	/// <summary>
	/// With no timer started, only finishEffect runs.
	/// </summary>
	public void stop() {
		if (_timePlanner != null) {
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_timePlanner);
		}
		finishEffect();
	}

	protected virtual void finishEffect() {
	}

	protected void startTimer(int id, double totalTimeSec, double completeTimeSec) {
		_timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(id, totalTimeSec, completeTimeSec, new InvokeTimeFinish(onTimeFinish));
	}

	protected void sendUseItem(params string[] extraArgs) {
		// The extra arguments ("4","9") become (item id, "4", "9").
		string[] args = new string[extraArgs.Length + 1];
		args[0] = _item.getID().ToString();
		extraArgs.CopyTo(args, 1);
		Client.sendCmd(CMD.UseItem, _item, args);
	}

	private void onTimeFinish() {
		finishEffect();
		Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().removeItemFromActive(_item);
	}
}
