/*
 * Contract for an item effect: activate, restore, timer, affected entities, cost, stop.
 */
using System.Collections.Generic;

public interface IItemBehavior {
	bool use();

	void loadFromJson(IList<int> entitiesIDs, double completeTimeSec);

	TimePlanner getTimePlanner();

	IList<int> getAffectedEntitiesID();

	int getCategoryCost();

	void stop();
}
