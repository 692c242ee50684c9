/*
 * Searches for one unit: either for an attackable building on the coarse hierarchical grid, with
 * no goal point, or for a way to a given cell on the fine nav grid, with a goal. Each request
 * first cancels the previous search, refetches the path manager and map, resets its results and
 * registers a new GridSearchTimeSliced with the manager; the grid delegates below decide where the
 * unit may go and when a building counts as found. When the manager reports the search done,
 * informOwner sends the unit Msg_PathReady with the building found, or Msg_NoPathAvailable, and
 * the unit then reads getPath.
 */
using System.Collections.Generic;
using UnityEngine;

// walls are no target: the search crosses them at a high cost, and the first wall on the way found becomes the target
public class PathPlanner
{
	/// <summary>
	/// Hierarchical cells with high cost or a wall cost ten times as much to enter, so a side step
	/// into a wall cell costs 100 instead of 10.
	/// </summary>
	private const int HIGH_COST_MULTIPLIER = 10;

	/// <summary>
	/// The hierarchical cell at which a range package matched, or (-1,-1); reset on each request.
	/// </summary>
	public Point rangeTIDFound = new Point(-1, -1);

	private Unit _owner;
	private IUnitSearchTerminationPolices _termPolices;
	private PathManager _pathManager;
	private GridSearchTimeSliced _search;
	private GridSpace _searchGridSpace;
	private Map _map;
	private Building _targetFound;
	private Point _destination;
	private string _preferredClass;
	private List<Point> _pathCells = new List<Point>();
	/// <summary>
	/// Per building ID, a bit mask of the Side values already tested in this request, so each side
	/// of a building is tested at most once.
	/// </summary>
	private IDictionary<int, int> _buildingSidesChecked = new Dictionary<int, int>();
	/// <summary>
	/// Per building ID, range key to range package; stays null when ranges are not used, which
	/// turns range checks off.
	/// </summary>
	private IDictionary<int, Dictionary<int, HrchyAttackRangeHelper.RangePackage>> _rangePacks;

	public PathPlanner(Unit owner, IUnitSearchTerminationPolices termPolices)
	{
		_owner = owner;
		_termPolices = termPolices;
	}

	public IUnitSearchTerminationPolices getUnitTermPolices()
	{
		return _termPolices;
	}

	public Unit getOwner()
	{
		return _owner;
	}

	public bool requestPathToTarget()
	{
		startRequest();
		// The unit's cell is converted into hierarchical grid space, since the target search runs
		// on the coarse grid.
		Point start = _owner.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		if (!isInsideLimits(start, _map.hrchyNavGrid, Constants.BATTLE_MAP_HRCHY_GRID_SPACE))
		{
			// If the start lies outside the limits, no search is registered and false is returned.
			return false;
		}

		_rangePacks = null;
		_preferredClass = preferredClassStanding();
		// Range packages are used only when the policies take account of ranges and the manager is
		// in attack or replay mode.
		if (_termPolices.takeAccountRanges() && _pathManager.isAttackOrReplayMode())
		{
			_rangePacks = _owner.battleMap.getTPS().getHrchAttackRangeHelper().getBuildingToRangePack();
		}

		_searchGridSpace = Constants.BATTLE_MAP_HRCHY_GRID_SPACE;
		// hasGoal is false, so the heuristic is 0 and cells are expanded in order of cost until a
		// check reports a target.
		_search = new GridSearchTimeSliced(_map.hrchyNavGrid, start, false, start, checkTargetCell, checkTargetNeighbour, hrchyCostMultiplier);
		_pathManager.register(this);
		return true;
	}

	public bool requestPathToPosition(Point cell)
	{
		startRequest();
		// Both the unit's cell and the destination must lie inside the grid and the limits.
		if (!isInsideLimits(_owner.cell, _map.navGrid, Constants.BATTLE_MAP_GRID_SPACE) || !isInsideLimits(cell, _map.navGrid, Constants.BATTLE_MAP_GRID_SPACE))
		{
			return false;
		}

		_destination = cell;
		_searchGridSpace = Constants.BATTLE_MAP_GRID_SPACE;
		// A goal is given, so the octile heuristic guides the search; there is no cost multiplier,
		// so every step costs 10 or 14.
		_search = new GridSearchTimeSliced(_map.navGrid, _owner.cell, true, cell, checkPositionCell, checkPositionNeighbour, null);
		_pathManager.register(this);
		return true;
	}

	public void cancelSearch()
	{
		// Unregisters only when a search exists and a manager has been fetched.
		if (_search != null && _pathManager != null)
		{
			_pathManager.unRegister(this);
		}
		_search = null;
	}

	public GridSearchTimeSliced.State cycleOnce()
	{
		// Called by the manager only while this planner is registered, which is while _search is
		// set.
		return _search.cycleOnce();
	}

	public void informOwner()
	{
		// The cells are read first, since stopAtFirstWall may cut them and change _targetFound.
		_pathCells = _search.getCells();
		if (_search.getState() == GridSearchTimeSliced.State.found)
		{
			if (_searchGridSpace == Constants.BATTLE_MAP_HRCHY_GRID_SPACE)
			{
				stopAtFirstWall();
			}
			// _targetFound goes as extra info: null for a position search, otherwise the building
			// or wall found.
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, _owner.getID(), MessageType.Msg_PathReady, _targetFound);
		}
		else
		{
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, _owner.getID(), MessageType.Msg_NoPathAvailable);
		}
	}

	// the stack comes from PoolSystem.stacksPool: free it there once walked
	public Stack<PathEdge> getPath()
	{
		// The pooled stack may still hold old edges, hence the Clear.
		Stack<PathEdge> path = PoolSystem.stacksPool.newObject();
		path.Clear();
		List<Point> cells = _pathCells;
		// Edges are pushed from the end back, so the first edge sits on top. Cells [A,B,C] push
		// (B,C) and then (A,B), so the first pop gives A to B; fewer than two cells give an empty
		// stack.
		for (int i = cells.Count - 1; i > 0; i--)
		{
			path.Push(new PathEdge(cells[i - 1], cells[i], _searchGridSpace));
		}
		return path;
	}

	private void startRequest()
	{
		// Any running search is cancelled first, so one planner never has two searches registered.
		cancelSearch();
		_pathManager = _owner.battleMap.getPathManager();
		_map = _pathManager.getMap();
		_targetFound = null;
		_destination = new Point(-1, -1);
		_pathCells.Clear();
		rangeTIDFound = new Point(-1, -1);
		_buildingSidesChecked.Clear();
	}

	private bool isInsideLimits(Point cell, Grid grid, GridSpace gridSpace)
	{
		// The grid bounds come first, then the limits, which are half-open and given in fine
		// battle-map grid space, so hierarchical cells are converted before comparing.
		if (!grid.isInside(cell.x, cell.y))
		{
			return false;
		}
		LimitSpace limits = _pathManager.getLimits();
		if (limits == null)
		{
			return true;
		}
		if (gridSpace != Constants.BATTLE_MAP_GRID_SPACE)
		{
			cell = cell.gridSpaceToGridSpace(gridSpace, Constants.BATTLE_MAP_GRID_SPACE);
		}
		return cell.x >= limits.minX && cell.x < limits.maxX && cell.y >= limits.minY && cell.y < limits.maxY;
	}

	#region search of a target
	private SearchTerminationResults checkTargetCell(Point hrchyCell)
	{
		// Without range packages a cell never ends the search by itself; only neighbour checks
		// can.
		if (_rangePacks == null)
		{
			return SearchTerminationResults.tid_continue;
		}

		foreach (KeyValuePair<int, Dictionary<int, HrchyAttackRangeHelper.RangePackage>> buildingPacks in _rangePacks)
		{
			foreach (KeyValuePair<int, HrchyAttackRangeHelper.RangePackage> rangePack in buildingPacks.Value)
			{
				// The cell ends the search only if the policies accept this range key, the package
				// contains the cell, and the building passes satisfiesBuilding; with several
				// matches, dictionary order decides which building is reported.
				if (!_termPolices.satisfiesRange(rangePack.Key) || !rangePack.Value.containsPoint(hrchyCell))
				{
					continue;
				}
				Building building = Singleton<EntityManager>.Instance.getEntityFromID(buildingPacks.Key) as Building;
				if (building != null && satisfiesBuilding(hrchyCell, building, false))
				{
					rangeTIDFound = hrchyCell;
					return SearchTerminationResults.tid_found;
				}
			}
		}
		return SearchTerminationResults.tid_continue;
	}

	private SearchTerminationResults checkTargetNeighbour(Point from, Point to, bool corner)
	{
		if (!isInsideLimits(to, _map.hrchyNavGrid, Constants.BATTLE_MAP_HRCHY_GRID_SPACE))
		{
			return SearchTerminationResults.tid_do_nothing;
		}

		// Empty, high-cost and wall cells can be walked over, walls only at their high cost.
		if (isHrchyCellWalkable(to))
		{
			// A diagonal step is allowed only if both side cells next to it are walkable, so the
			// search never cuts a blocked corner.
			if (corner && (!isHrchyCellWalkable(new Point(to.x, from.y)) || !isHrchyCellWalkable(new Point(from.x, to.y))))
			{
				return SearchTerminationResults.tid_do_nothing;
			}
			return SearchTerminationResults.tid_continue;
		}

		Building building;
		// A blocked cell that belongs to an accepted building ends the search at the from cell,
		// the walkable cell next to the building.
		if (_map.hrchCellToBuilding.TryGetValue(to, out building) && satisfiesBuilding(from, building, corner))
		{
			return SearchTerminationResults.tid_found;
		}
		return SearchTerminationResults.tid_do_nothing;
	}

	private bool satisfiesBuilding(Point hrchyCell, Building building, bool includeCorners)
	{
		// Dead buildings and walls are refused, and so is any other class while a preferred class
		// is standing.
		if (!building.isAlive() || building.isWall || (_preferredClass != null && building.buildingModel.BuildingClass != _preferredClass))
		{
			return false;
		}

		Point cell = hrchyCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
		// The hierarchical cell goes back to fine grid space to find on which side of the
		// building's footprint a unit of this size would stand.
		Side side = cell.isAtSideOfOther(_owner.cellsCollW, _owner.cellsCollH, building.getBlockingPivotCell(), building.cellsCollW, building.cellsCollH);

		int sidesChecked;
		_buildingSidesChecked.TryGetValue(building.getID(), out sidesChecked);
		// A side already tested is refused at once, and every side tested is recorded whether it
		// passes or not.
		if ((sidesChecked & (int)side) == (int)side)
		{
			return false;
		}
		_buildingSidesChecked[building.getID()] = sidesChecked | (int)side;

		// The policies decide on the fine nav grid with the unit's size; on success the building
		// becomes the target.
		if (_termPolices.satisfiesBuilding(_map.navGrid, building, _owner.cellsCollH, _owner.cellsCollW, includeCorners, side))
		{
			_targetFound = building;
			return true;
		}
		return false;
	}

	private bool isHrchyCellWalkable(Point hrchyCell)
	{
		int value = _map.hrchyNavGrid.getValue(hrchyCell.x, hrchyCell.y);
		// Cells that cost more are still walkable, so a blocked cell means one that is neither
		// empty nor high cost.
		return value == (int)TID.TID_NONE || isHighCost(value);
	}

	private int hrchyCostMultiplier(Point hrchyCell)
	{
		return isHighCost(_map.hrchyNavGrid.getValue(hrchyCell.x, hrchyCell.y)) ? HIGH_COST_MULTIPLIER : 1;
	}

	private bool isHighCost(int value)
	{
		return value == (int)TID.TID_HIGHT_COST || value == (int)TID.TID_BUILDING_WALL;
	}

	private string preferredClassStanding()
	{
		string preferred = _owner.unitModel.PreferedTargetBuildingClass;
		// No preference set means any building class is accepted.
		if (string.IsNullOrEmpty(preferred))
		{
			return null;
		}
		// The preference holds only while the opponent still has a living building of that class;
		// after that null accepts any class.
		IList<Building> buildings = _owner.team.getOpponent().getBuildings();
		for (int i = 0; i < buildings.Count; i++)
		{
			if (buildings[i].isAlive() && buildings[i].buildingModel.BuildingClass == preferred)
			{
				return preferred;
			}
		}
		return null;
	}

	private void stopAtFirstWall()
	{
		// Walls were walkable during the search, so the first living wall on the path becomes the
		// target, and the path is cut from that cell on: with six cells and a wall at index 3,
		// cells 0 to 2 remain.
		for (int i = 0; i < _pathCells.Count; i++)
		{
			Building wall;
			if (_map.hrchCellToBuilding.TryGetValue(_pathCells[i], out wall) && wall.isWall && wall.isAlive())
			{
				_targetFound = wall;
				_pathCells.RemoveRange(i, _pathCells.Count - i);
				return;
			}
		}
	}
	#endregion

	#region search of a position
	private SearchTerminationResults checkPositionCell(Point cell)
	{
		// The position search ends only on reaching the destination cell exactly.
		return cell == _destination ? SearchTerminationResults.tid_found : SearchTerminationResults.tid_continue;
	}

	private SearchTerminationResults checkPositionNeighbour(Point from, Point to, bool corner)
	{
		if (!isInsideLimits(to, _map.navGrid, Constants.BATTLE_MAP_GRID_SPACE) || !canMove(from, to))
		{
			return SearchTerminationResults.tid_do_nothing;
		}
		// A diagonal step also needs both side steps to be possible, so the unit's footprint never
		// squeezes past a corner.
		if (corner && (!canMove(from, new Point(to.x, from.y)) || !canMove(from, new Point(from.x, to.y))))
		{
			return SearchTerminationResults.tid_do_nothing;
		}
		return SearchTerminationResults.tid_continue;
	}

	private bool canMove(Point from, Point to)
	{
		// Avoiding ANY means every cell that is not empty or a trap blocks the unit's footprint.
		return _map.navGrid.canMoveToTargetCell(from.y, from.x, to.y, to.x, _owner.cellsCollH, _owner.cellsCollW, (int)TID.ANY);
	}
	#endregion
}
