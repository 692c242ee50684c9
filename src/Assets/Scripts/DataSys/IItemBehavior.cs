using System.Collections.Generic;

/// <summary>
/// What an item does when it is used, and while it is in use.
/// </summary>
public interface IItemBehavior {
	/// <summary>
	/// Uses the item: false if it can't be used now.
	/// </summary>
	bool use();

	/// <summary>
	/// The item was in use in the game state: the entities it affects and when its use ends.
	/// </summary>
	void loadFromJson(IList<int> entitiesIDs, double completeTimeSec);

	TimePlanner getTimePlanner();

	IList<int> getAffectedEntitiesID();

	int getCategoryCost();

	/// <summary>
	/// The use of the item ends before its time.
	/// </summary>
	void stop();
}
