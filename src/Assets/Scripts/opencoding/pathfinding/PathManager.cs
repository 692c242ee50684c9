/*
 * Runs the registered path searches a few cycles at a time. Callers register a PathPlanner after
 * starting its search; updateSearches steps the searches in turn within a cycle budget, removes
 * each search as it finishes and calls informOwner on its planner, which messages the unit. The
 * manager also holds the map the planners search and mode flags the planners read: attack or
 * replay mode, and whether searches are limited to the battle map area.
 */
using System.Collections.Generic;

// the searches share a number of cycles per update in turns, so that many units can search at once without stopping the game
public class PathManager
{
	private List<PathPlanner> _searchRequests;
	private Map _map;
	private bool _attackOrReplayMode;
	private bool _useBattleMapLimits;

	public PathManager(int maxSearchRequests, Map map, SpatialHashGrid spatialGrid)
	{
		_searchRequests = new List<PathPlanner>(maxSearchRequests);
		_map = map;
	}

	public Map getMap()
	{
		return _map;
	}

	public void register(PathPlanner pathPlanner)
	{
		// A planner is listed at most once, so registering it again does not give it extra cycles.
		if (!_searchRequests.Contains(pathPlanner))
		{
			_searchRequests.Add(pathPlanner);
		}
	}

	public void unRegister(PathPlanner pathPlanner)
	{
		_searchRequests.Remove(pathPlanner);
	}

	public void updateSearches(int numCyclesToRun)
	{
		int i = 0;
		// Each pass spends one cycle, including the one that finishes a search; with searches A
		// and B and 5 cycles, the order is A, B, A, B, A unless one finishes sooner.
		while (numCyclesToRun-- > 0 && _searchRequests.Count > 0)
		{
			if (i >= _searchRequests.Count)
			{
				i = 0;
			}

			PathPlanner pathPlanner = _searchRequests[i];
			GridSearchTimeSliced.State state = pathPlanner.cycleOnce();
			if (state == GridSearchTimeSliced.State.incomplete)
			{
				i++;
				continue;
			}

			// After the removal, i already points at the next search, so it is not raised.
			_searchRequests.RemoveAt(i);
			pathPlanner.informOwner();
		}
	}

	public void setAttackOrReplayMode(bool attackOrReplayMode)
	{
		_attackOrReplayMode = attackOrReplayMode;
	}

	public bool isAttackOrReplayMode()
	{
		return _attackOrReplayMode;
	}

	public void setUseBattleMapLimits(bool useBattleMapLimits)
	{
		_useBattleMapLimits = useBattleMapLimits;
	}

	public LimitSpace getLimits()
	{
		// null means no limits beyond the grid bounds.
		return _useBattleMapLimits ? Constants.TREE_LIMIT_SPACE : null;
	}

	// the units are told, so that they search again
	public void reset()
	{
		// The list is copied before cancelling, since cancelSearch unregisters the planner and
		// would change the list being walked.
		List<PathPlanner> cancelled = new List<PathPlanner>(_searchRequests);
		_searchRequests.Clear();
		for (int i = 0; i < cancelled.Count; i++)
		{
			cancelled[i].cancelSearch();
			// The message is sent with no delay and sender ID 0.
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, cancelled[i].getOwner().getID(), MessageType.Msg_PathHasBeenCancelled);
		}
	}

	public void clear()
	{
		_searchRequests.Clear();
	}
}
