/*
 * Temporary building effect. use looks up the tower model named by the item and takes the first
 * free spot found by a scan. It creates the building there, times it for TowerDurationH hours and
 * sends the chosen cell with UseItem. finishEffect removes the building only if the entity manager
 * still maps its id to this same object. loadFromJson rebinds to the building through the first
 * saved id.
 */
using System.Collections.Generic;

public class ItemBehaviorCreateBuilding : ItemBehavior {
	private Building _building;

	public ItemBehaviorCreateBuilding(Item item) : base(item) {
	}

	public override bool use() {
		BuildingModel model = BaseModel<BuildingModel>.FindByName(_item._model.SummonTower, _item._model.TowerLevel);
		BattleMap battleMap = Singleton<BattleMap>.Instance;
		Point cell;
		// With no free spot, nothing is created, no timer starts and no command is sent.
		if (!findFreeCell(battleMap, model, out cell)) {
			return false;
		}

		_building = battleMap.createAndAddBuilding(model.TID, model.Level, cell, AdminID.getNextValidID());
		_affectedEntitiesID.Add(_building.getID());

		double totalTimeSec = getTotalTimeSec();
		// The timer id is the building's id, not a fresh one as in the buff.
		startTimer(_building.getID(), totalTimeSec, SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + totalTimeSec);
		sendUseItem(cell.x.ToString(), cell.y.ToString());
		return true;
	}

	public override void loadFromJson(IList<int> entitiesIDs, double completeTimeSec) {
		base.loadFromJson(entitiesIDs, completeTimeSec);
		// Uses entitiesIDs[0], so an empty list throws. A non-Building result leaves _building
		// null, which makes finishEffect do nothing.
		_building = Singleton<EntityManager>.Instance.getEntityFromID(entitiesIDs[0]) as Building;
		startTimer(entitiesIDs[0], getTotalTimeSec(), completeTimeSec);
	}

	public override IList<int> getAffectedEntitiesID() {
		// The first stored id is refreshed from the live building's current id.
		if (_building != null && _affectedEntitiesID.Count > 0) {
			_affectedEntitiesID[0] = _building.getID();
		}
		return _affectedEntitiesID;
	}

	protected override void finishEffect() {
		// The identity check skips removal if the id is gone or now maps to a different entity.
		if (_building != null && Singleton<EntityManager>.Instance.getEntityFromID(_building.getID()) == _building) {
			_building.battleMap.removeEntity(_building);
		}
		_building = null;
	}

	private double getTotalTimeSec() {
		return _item._model.TowerDurationH * SEC_PER_HOUR;
	}

	private static bool findFreeCell(BattleMap battleMap, BuildingModel model, out Point cell) {
		LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
		int step = Constants.SMALL_TILE_PER_BIG_TILE;
		// Scans row by row in steps of SMALL_TILE_PER_BIG_TILE, keeping the footprint inside the
		// limit. With minX 0, maxX 10, step 2 and Width 3, x takes 0, 2, 4 and 6, since 8 + 3 = 11
		// exceeds 10.
		for (int y = limit.minY; y + model.Height <= limit.maxY; y += step) {
			for (int x = limit.minX; x + model.Width <= limit.maxX; x += step) {
				cell = new Point(x, y);
				if (!battleMap.isBuildingAtCells(cell, model.Width, model.Height)
					&& !battleMap.isEnvEntityAtCell(cell, model.Width, model.Height)
					&& isNavAreaFree(battleMap.map.navGrid, x, y, model.Width, model.Height)) {
					return true;
				}
			}
		}
		// The out parameter must be set on every path; this default is paired with false.
		cell = new Point();
		return false;
	}

	private static bool isNavAreaFree(NavGrid navGrid, int x, int y, int width, int height) {
		for (int j = y; j < y + height; j++) {
			for (int i = x; i < x + width; i++) {
				// A cell is free only when the nav grid holds TID_NONE there.
				if (navGrid.getValue(i, j) != (int)TID.TID_NONE) {
					return false;
				}
			}
		}
		return true;
	}
}
