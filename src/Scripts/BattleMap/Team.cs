/*
 * Holds one side of a battle: its units, its buildings, a separate list of defense buildings, and
 * a link to the opposing team, set after both teams exist. Adding an entity points its team
 * reference back here. update advances buildings before units on each call. onGameClose tears
 * everything down back to front. Units are destroyed and returned to the unit factory's pool,
 * while buildings are removed from the entity manager and passed to Object.Destroy. The removal of
 * a unit can be broadcast as a message to the other units and to the defenses.
 */
using System.Collections.Generic;
using UnityEngine;

public class Team
{
    private BattleMap _world;
    private bool _isDefender;
    private Team _opponent;
    private List<Unit> _units;
    private List<Building> _buildings;
    private List<DefenseBuilding> _defBuildings;

    public Team(BattleMap world, bool isDefender)
    {
        _world = world;
        _isDefender = isDefender;
        _units = new List<Unit>();
        _buildings = new List<Building>();
        _defBuildings = new List<DefenseBuilding>();
    }

    public void setOpponent(Team opponent)
    {
        _opponent = opponent;
    }

    public Team getOpponent()
    {
        return _opponent;
    }

    public TeamAction getTeamAction()
    {
        return _isDefender ? TeamAction.defend : TeamAction.attack;
    }

    public void update(float dt)
    {
        for (int i = 0; i < _buildings.Count; i++)
        {
            _buildings[i].update(dt);
        }
        for (int i = 0; i < _units.Count; i++)
        {
            _units[i].update(dt);
        }
    }

    public void onGameOpen()
    {
        for (int i = 0; i < _units.Count; i++)
        {
            // Points every unit and building back at this team when a game opens.
            _units[i].team = this;
        }
        for (int i = 0; i < _buildings.Count; i++)
        {
            _buildings[i].team = this;
        }
    }

    public void onGameClose()
    {
        // Walking backwards means each removal at index i shifts no entry still to be visited, and
        // passing i lets removal take the direct RemoveAt path.
        for (int i = _units.Count - 1; i >= 0; i--)
        {
            removeUnitAtGamePlay(_units[i], true, i);
        }
        for (int i = _buildings.Count - 1; i >= 0; i--)
        {
            Building building = _buildings[i];
            // The building's own close hook runs before it is removed and destroyed.
            building.onGameClose();
            removeBuilding(building, true);
        }
    }

    public IList<Unit> getUnits()
    {
        return _units;
    }

    public IList<Building> getBuildings()
    {
        return _buildings;
    }

    // only the active ones (not upgrading)
    public IList<DefenseBuilding> getDefBuildings()
    {
        // removeDefenseBuilding can take a defense out of this list while it stays in the building
        // list.
        return _defBuildings;
    }

    public int getNumBuildings()
    {
        return _buildings.Count;
    }

    public void addUnit(Unit unit)
    {
        unit.team = this;
        _units.Add(unit);
    }

    public void addBuilding(Building building)
    {
        building.team = this;
        _buildings.Add(building);
        // A defense building goes into both lists.
        DefenseBuilding defense = building as DefenseBuilding;
        if (defense != null)
        {
            _defBuildings.Add(defense);
        }
    }

    public void removeDefenseBuilding(DefenseBuilding defense)
    {
        _defBuildings.Remove(defense);
    }

    public bool removeBuilding(Building building, bool destroy)
    {
        // The defense list is cleaned even if the building was not in the main list. The destroy
        // steps run only when a removal actually happened, so a second call does nothing more.
        bool removed = _buildings.Remove(building);
        DefenseBuilding defense = building as DefenseBuilding;
        if (defense != null)
        {
            _defBuildings.Remove(defense);
        }
        if (removed && destroy)
        {
            building.destroy();
            Singleton<EntityManager>.Instance.removeEntity(building);
            Object.Destroy(building.gameObject);
        }
        return removed;
    }

    public void removeUnitAtGamePlay(Unit unit, bool destroy = false, int index = -1)
    {
        // When the caller passes the unit's index, it is removed directly; otherwise a search by
        // value is used. With destroy set, the unit is destroyed and freed even if it was not in
        // the list.
        if (index >= 0 && index < _units.Count && _units[index] == unit)
        {
            _units.RemoveAt(index);
        }
        else
        {
            _units.Remove(unit);
        }

        if (destroy)
        {
            unit.destroy();
            Singleton<EntityManager>.Instance.removeEntity(unit);
            // The unit's object goes back to the factory's pool rather than being destroyed.
            _world.getUnitFactory().freeUnit(unit);
        }
    }

    public void notifyTeamOfUnitRemoval(Unit unitRemoved)
    {
        MessageDispatcher dispatcher = Singleton<MessageDispatcher>.Instance;
        for (int i = 0; i < _units.Count; i++)
        {
            if (_units[i] != unitRemoved)
            {
                // Each other unit and each defense building gets one message with delay 0,
                // carrying the removed unit.
                dispatcher.DispatchMsg(0, unitRemoved.getID(), _units[i].getID(), MessageType.Msg_UnitRemoved, unitRemoved);
            }
        }
        for (int i = 0; i < _defBuildings.Count; i++)
        {
            dispatcher.DispatchMsg(0, unitRemoved.getID(), _defBuildings[i].getID(), MessageType.Msg_UnitRemoved, unitRemoved);
        }
    }

    public Unit spawnUnitInBattle(int id, Point cell)
    {
        for (int i = 0; i < _units.Count; i++)
        {
            if (_units[i].getID() == id)
            {
                // Only the first unit with a matching ID is spawned; null is returned if none
                // matches.
                _units[i].spawn(cell);
                return _units[i];
            }
        }
        return null;
    }
}
