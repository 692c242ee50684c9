/*
 * Keeps track of which opponents an entity perceives. Each updateVision call raises a counter, has
 * the subclass call sense() for every opponent it perceives now, and then drops every remembered
 * entity whose record did not get the new counter. A record keeps the battle time at which its
 * entity was first sensed, so the visible time grows only while the entity stays sensed on every
 * update and starts again from zero once it has been forgotten.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SensorMemory
{
	public class MemoryRecord
	{
		/// <summary>
		/// Value of the update counter the last time this entity was sensed; any other value at the
		/// end of updateVision means it was not seen this round.
		/// </summary>
		public int visionUpdate;
		public double timeBecameVisible;
		public bool attackable;
	}

	protected BattleMapGameEntity owner;
	protected CombatRangeBehavior combatRange;
	protected Dictionary<BattleMapGameEntity, MemoryRecord> memoryMap;

	/// <summary>
	/// Holds the same entities as memoryMap's keys, in the order they were first sensed, and is
	/// handed out directly by getListOfRecentlySensedOpponents.
	/// </summary>
	private List<BattleMapGameEntity> _sensed;
	private List<BattleMapGameEntity> _forgotten;
	private int _visionUpdate;

	public SensorMemory(BattleMapGameEntity owner, CombatRangeBehavior combatRange)
	{
		this.owner = owner;
		this.combatRange = combatRange;
		memoryMap = new Dictionary<BattleMapGameEntity, MemoryRecord>();
		_sensed = new List<BattleMapGameEntity>();
		_forgotten = new List<BattleMapGameEntity>();
	}

	public void updateVision()
	{
		_visionUpdate++;
		senseOpponents();

		// Forgotten entities are collected first and removed afterwards, because removing them
		// from _sensed inside the loop above would shift the indices being walked.
		_forgotten.Clear();
		for (int i = 0; i < _sensed.Count; i++)
		{
			if (memoryMap[_sensed[i]].visionUpdate != _visionUpdate)
			{
				_forgotten.Add(_sensed[i]);
			}
		}
		for (int i = 0; i < _forgotten.Count; i++)
		{
			removeEntityFromMemory(_forgotten[i]);
		}
	}

	protected abstract void senseOpponents();

	protected void sense(BattleMapGameEntity entity, bool attackable)
	{
		MemoryRecord record;
		// Only a new entity gets timeBecameVisible; later senses refresh the stamp and the
		// attackable flag but leave the start time as it was.
		if (!memoryMap.TryGetValue(entity, out record))
		{
			record = new MemoryRecord();
			record.timeBecameVisible = SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec();
			memoryMap.Add(entity, record);
			_sensed.Add(entity);
		}
		record.visionUpdate = _visionUpdate;
		record.attackable = attackable;
	}

	public bool isEntityAttacable(BattleMapGameEntity entity)
	{
		MemoryRecord record;
		return entity != null && memoryMap.TryGetValue(entity, out record) && record.attackable;
	}

	public double getTimeEntityHasBeenVisible(BattleMapGameEntity entity)
	{
		MemoryRecord record;
		if (entity != null && memoryMap.TryGetValue(entity, out record))
		{
			return SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec() - record.timeBecameVisible;
		}
		// A null or unknown entity counts as visible for 0 seconds.
		return 0;
	}

	public IList<BattleMapGameEntity> getListOfRecentlySensedOpponents()
	{
		// This is the live list, not a copy, so it changes on the next updateVision or
		// removeEntityFromMemory.
		return _sensed;
	}

	public void removeEntityFromMemory(BattleMapGameEntity entity)
	{
		if (memoryMap.Remove(entity))
		{
			_sensed.Remove(entity);
		}
	}

	/// <summary>
	/// Clears all records but keeps the update counter.
	/// </summary>
	public void finalize()
	{
		memoryMap.Clear();
		_sensed.Clear();
	}
}
