/*
 * All live triggers sit in a static list that updateTriggers advances each frame with the battle's
 * entity lists. Each trigger gathers the alive, non-spawning entities of the sides and kinds its
 * profile allows and sorts them by distance from its cell. It then tries each one in turn against
 * its rate budget, the caught sets and the radius test, raising OnTrigger per catch. remove takes
 * a trigger out of the list and raises OnRemoveTrigger; clear wipes all static state at once.
 */
using System.Collections.Generic;
using UnityEngine;

// Once its start delay is over and while it lasts, catches the entities inside its radius (tiles), nearest first,
// at most targetsPerSec a second (0: any), each once. A shared trigger skips what another of its TID caught.
public class GameTrigger
{
	public class TriggerProfile
	{
		public AffectToTeam affectTeam;
		public AffectToEntities affectEntities;
		public bool shared;
		public TID tid;
		public int targetsPerSec;
		public float startDelay;
		// seconds it lasts after the start delay; 0 until it is removed
		public float duration;
		public int radius;
		public Point cell;

		public TriggerProfile(AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID tid, int targetsPerSec, float startDelay, float duration, int radius, Point cell)
		{
			this.affectTeam = affectTeam;
			this.affectEntities = affectEntities;
			this.shared = shared;
			this.tid = tid;
			this.targetsPerSec = targetsPerSec;
			this.startDelay = startDelay;
			this.duration = duration;
			this.radius = radius;
			this.cell = cell;
		}
	}

	public delegate void Trigger(BattleMapGameEntity entity);

	public event Trigger OnTrigger;
	public event RemoveTrigger OnRemoveTrigger;

	/// <summary>
	/// Registry of live triggers; the constructor adds to it and remove takes out, which keeps a
	/// trigger alive without its owner holding a reference.
	/// </summary>
	private static List<GameTrigger> _triggers = new List<GameTrigger>();
	/// <summary>
	/// Per TID, the entities caught by any shared trigger with that TID; entries are created lazily
	/// in isCaughtByShared.
	/// </summary>
	private static Dictionary<TID, HashSet<BattleMapGameEntity>> _sharedCaught = new Dictionary<TID, HashSet<BattleMapGameEntity>>();

	private TriggerProfile _profile;
	private bool _affectsAttackers;
	private bool _affectsDefenders;
	private float _elapsed;
	/// <summary>
	/// Rate budget, refilled by targetsPerSec per second and capped at targetsPerSec; one catch
	/// spends one.
	/// </summary>
	private float _targetsAllowed;
	private HashSet<BattleMapGameEntity> _caught;
	private bool _removed;

	public GameTrigger(TeamAction ownerTeamAction, TriggerProfile profile)
	{
		_profile = profile;
		bool own = profile.affectTeam != AffectToTeam.Enemy;
		bool enemy = profile.affectTeam != AffectToTeam.Own;
		bool ownerAttacks = ownerTeamAction == TeamAction.attack;
		// Example: an attacking owner with AffectToTeam.Enemy gives own=false and enemy=true, so
		// it hits defenders only; a defending owner with AffectToTeam.Own also hits defenders
		// only.
		_affectsAttackers = ownerAttacks ? own : enemy;
		_affectsDefenders = ownerAttacks ? enemy : own;
		// The budget starts full, so the first active frame may catch up to targetsPerSec entities
		// at once.
		_targetsAllowed = profile.targetsPerSec;
		_caught = new HashSet<BattleMapGameEntity>();
		_triggers.Add(this);
	}

	public static void updateTriggers(IList<Unit> defUnits, IList<Building> defBuildings, IList<Unit> atkUnits, float dt)
	{
		// The loop runs backwards with a bounds check because an update, or a handler it triggers,
		// can remove this or other triggers from the list mid-loop.
		for (int i = _triggers.Count - 1; i >= 0; i--)
		{
			if (i < _triggers.Count)
			{
				_triggers[i].update(defUnits, defBuildings, atkUnits, dt);
			}
		}
	}

	// without telling their owners
	public static void clear()
	{
		_triggers.Clear();
		_sharedCaught.Clear();
	}

	private void update(IList<Unit> defUnits, IList<Building> defBuildings, IList<Unit> atkUnits, float dt)
	{
		_elapsed += dt;
		if (_elapsed < _profile.startDelay)
		{
			return;
		}
		// A duration of 0 never expires by time. With startDelay 1 and duration 2 the trigger is
		// removed on the first update where elapsed reaches 3.
		if (_profile.duration > 0 && _elapsed >= _profile.startDelay + _profile.duration)
		{
			remove();
			return;
		}

		// Example: with targetsPerSec 4 and dt 0.1 the budget grows by 0.4 per frame, up to 4.
		// With targetsPerSec 0 it stays 0 and is never checked.
		_targetsAllowed = Mathf.Min(_targetsAllowed + _profile.targetsPerSec * dt, _profile.targetsPerSec);

		bool units = _profile.affectEntities != AffectToEntities.Buildings;
		bool buildings = _profile.affectEntities != AffectToEntities.Units;
		List<BattleMapGameEntity> candidates = new List<BattleMapGameEntity>();
		if (units && _affectsAttackers)
		{
			addUnits(atkUnits, candidates);
		}
		if (units && _affectsDefenders)
		{
			addUnits(defUnits, candidates);
		}
		// Buildings are taken only from the defender side.
		if (buildings && _affectsDefenders)
		{
			foreach (Building building in defBuildings)
			{
				if (building.isAlive())
				{
					candidates.Add(building);
				}
			}
		}
		candidates.Sort((a, b) => distanceSqr(a).CompareTo(distanceSqr(b)));
		// Stops as soon as a catch handler removes the trigger, such as AOEMaxCount reaching its
		// limit.
		for (int i = 0; i < candidates.Count && !_removed; i++)
		{
			tryToCatch(candidates[i], pivot(candidates[i]));
		}
	}

	private static void addUnits(IList<Unit> units, List<BattleMapGameEntity> candidates)
	{
		foreach (Unit unit in units)
		{
			if (!unit.isSpawning() && unit.isAlive())
			{
				candidates.Add(unit);
			}
		}
	}

	private static Point pivot(BattleMapGameEntity entity)
	{
		Building building = entity as Building;
		return building != null ? building.getBlockingPivotCell() : entity.cell;
	}

	private float distanceSqr(BattleMapGameEntity entity)
	{
		Point p = pivot(entity);
		// Distance runs from the entity's footprint center to the center of the trigger cell.
		// Example: pivot (3,4) with a 2x2 footprint and trigger cell (5,5) gives dx = 4 - 5.5 =
		// -1.5, dy = 5 - 5.5 = -0.5, so 2.5.
		float dx = p.x + entity.cellsCollW / 2f - (_profile.cell.x + 0.5f);
		float dy = p.y + entity.cellsCollH / 2f - (_profile.cell.y + 0.5f);
		return dx * dx + dy * dy;
	}

	private void tryToCatch(BattleMapGameEntity entity, Point pivot)
	{
		// The rate test comes first, so an exhausted budget skips every remaining candidate this
		// frame.
		if (_profile.targetsPerSec > 0 && _targetsAllowed < 1)
		{
			return;
		}
		if (_caught.Contains(entity) || (_profile.shared && isCaughtByShared(entity)))
		{
			return;
		}
		if (!TileUtils.insideRangeEllipse(_profile.cell.x, _profile.cell.y, 1, 1, pivot.x, pivot.y, entity.cellsCollW, entity.cellsCollH, _profile.radius, Comparation.lessOrEqual))
		{
			return;
		}

		_caught.Add(entity);
		if (_profile.shared)
		{
			// Reaching here with shared set means isCaughtByShared ran above and created this
			// TID's entry, so the indexer finds it.
			_sharedCaught[_profile.tid].Add(entity);
		}
		if (_profile.targetsPerSec > 0)
		{
			_targetsAllowed -= 1;
		}
		if (OnTrigger != null)
		{
			OnTrigger(entity);
		}
	}

	private bool isCaughtByShared(BattleMapGameEntity entity)
	{
		HashSet<BattleMapGameEntity> caught;
		if (!_sharedCaught.TryGetValue(_profile.tid, out caught))
		{
			caught = new HashSet<BattleMapGameEntity>();
			_sharedCaught.Add(_profile.tid, caught);
		}
		return caught.Contains(entity);
	}

	public void remove()
	{
		// Makes remove idempotent, so OnRemoveTrigger fires once even when both the duration and a
		// handler end the trigger.
		if (_removed)
		{
			return;
		}
		_removed = true;
		_triggers.Remove(this);
		if (OnRemoveTrigger != null)
		{
			OnRemoveTrigger();
		}
	}
}
