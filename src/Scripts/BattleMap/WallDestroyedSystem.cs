/*
 * Walls are queued from the static building-destroyed event as they fall, and each update handles
 * the whole queue in one batch. For each wall, its cells are unblocked on the map, and then every
 * attacker that is not still spawning gets a wall-destroyed message from it.
 */
using System.Collections.Generic;

// Frees the cells of the walls destroyed since the last update and tells the attackers, so they search their way again.
public class WallDestroyedSystem
{
    private BattleMap _battleMap;
    private List<Building> _wallsDestroyed = new List<Building>();

    public WallDestroyedSystem(BattleMap battleMap)
    {
        _battleMap = battleMap;
        BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;
    }

    private void onBuildingDestroyed(Building building)
    {
        if (building.isWall)
        {
            _wallsDestroyed.Add(building);
        }
    }

    public void update()
    {
        // With nothing queued, an update does no work.
        if (_wallsDestroyed.Count == 0)
        {
            return;
        }

        IList<Unit> attackers = _battleMap.getAttackerTeam().getUnits();
        for (int i = 0; i < _wallsDestroyed.Count; i++)
        {
            Building wall = _wallsDestroyed[i];
            // The cells are freed before the messages go out, so a path search triggered by a
            // message sees them open.
            _battleMap.map.unblockFromCenter(wall, true);

            for (int j = 0; j < attackers.Count; j++)
            {
                // Attackers still spawning get no message.
                if (!attackers[j].isSpawning())
                {
                    Singleton<MessageDispatcher>.Instance.DispatchMsg(0, wall.getID(), attackers[j].getID(), MessageType.Msg_WallDestroyed, wall);
                }
            }
        }
        // The queue is emptied after the batch, so each wall is handled once.
        _wallsDestroyed.Clear();
    }

    public void clear()
    {
        _wallsDestroyed.Clear();
    }
}
