using System.Collections.Generic;

/// <summary>
/// Runs the path searches the units request (PathPlanner), a number of search cycles per update shared in turns
/// by all of them, so that many units can search at once without stopping the game.
/// </summary>
public class PathManager
{
	private List<PathPlanner> _searchRequests;
	private Map _map;
	private bool _attackOrReplayMode;
	private bool _useBattleMapLimits;

	/// <param name="maxSearchRequests">the searches it expects at once</param>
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
		if (!_searchRequests.Contains(pathPlanner))
		{
			_searchRequests.Add(pathPlanner);
		}
	}

	public void unRegister(PathPlanner pathPlanner)
	{
		_searchRequests.Remove(pathPlanner);
	}

	/// <summary>
	/// Runs up to numCyclesToRun search cycles, one for each search in turn; the searches that end leave the list
	/// and their units are told.
	/// </summary>
	public void updateSearches(int numCyclesToRun)
	{
		int i = 0;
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

			_searchRequests.RemoveAt(i);
			pathPlanner.informOwner();
		}
	}

	/// <summary>
	/// In an attack or a replay the searches of targets take account of the attack ranges around the buildings.
	/// </summary>
	public void setAttackOrReplayMode(bool attackOrReplayMode)
	{
		_attackOrReplayMode = attackOrReplayMode;
	}

	public bool isAttackOrReplayMode()
	{
		return _attackOrReplayMode;
	}

	/// <summary>
	/// With the battle map limits, the searches only go over the cells of Constants.TREE_LIMIT_SPACE.
	/// </summary>
	public void setUseBattleMapLimits(bool useBattleMapLimits)
	{
		_useBattleMapLimits = useBattleMapLimits;
	}

	/// <summary>
	/// The cells of the nav grid the searches can go over, or null for all of them.
	/// </summary>
	public LimitSpace getLimits()
	{
		return _useBattleMapLimits ? Constants.TREE_LIMIT_SPACE : null;
	}

	/// <summary>
	/// Stops every search, telling their units (Msg_PathHasBeenCancelled) so that they search again.
	/// </summary>
	public void reset()
	{
		List<PathPlanner> cancelled = new List<PathPlanner>(_searchRequests);
		_searchRequests.Clear();
		for (int i = 0; i < cancelled.Count; i++)
		{
			cancelled[i].cancelSearch();
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, cancelled[i].getOwner().getID(), MessageType.Msg_PathHasBeenCancelled);
		}
	}

	/// <summary>
	/// Forgets every search.
	/// </summary>
	public void clear()
	{
		_searchRequests.Clear();
	}
}
