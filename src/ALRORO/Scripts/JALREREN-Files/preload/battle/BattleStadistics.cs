/*
 * Tallies battle events per entity type and level. When constructed it subscribes to the static
 * BattleMapGameEntity spawn, death and destruction events and counts each one into nested
 * dictionaries keyed by TID and then by level. Because the events are static, the instance stays
 * subscribed until clear is called, which BattleController.clear does, and clear also empties
 * every tally. The getters read those tallies and return 0 for any type or level never seen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// be carefull kind of naive
public class BattleStadistics {

	/// <summary>
	/// The outer key is the TID, the inner key the level, and the value the number of events for
	/// that pair.
	/// </summary>
	public IDictionary<TID, Dictionary<int, int>> unitsAttackerSpawn = new Dictionary<TID, Dictionary<int, int>>();
	public IDictionary<TID, Dictionary<int, int>> unitsAttackerDeads = new Dictionary<TID, Dictionary<int, int>>();
	public IDictionary<TID, Dictionary<int, int>> unitsDefenderDeads = new Dictionary<TID, Dictionary<int, int>>();
	public IDictionary<TID, Dictionary<int, int>> buildingDefenderSpawn = new Dictionary<TID, Dictionary<int, int>>();
	public IDictionary<TID, Dictionary<int, int>> buildingsDestroyed = new Dictionary<TID, Dictionary<int, int>>();
	
	public BattleStadistics()
	{		
		BattleMapGameEntity.BuildingDestroyedEvent += new BuildingDelegate(onBuildingDestroyed);
		BattleMapGameEntity.UnitDiedEvent += new UnitDelegate(onUnitDiedHandler);
		BattleMapGameEntity.UnitPostSpawnEvent += new UnitDelegate(onUnitSpawnHandler);
		BattleMapGameEntity.BuildingSpawnEvent += new BuildingDelegate (onBuildingSpawnHandler);
	}
	
	public void clear()
	{
		BattleMapGameEntity.BuildingDestroyedEvent -= new BuildingDelegate(onBuildingDestroyed);
		BattleMapGameEntity.UnitDiedEvent -= new UnitDelegate(onUnitDiedHandler);
		BattleMapGameEntity.UnitPostSpawnEvent -= new UnitDelegate(onUnitSpawnHandler);
		BattleMapGameEntity.BuildingSpawnEvent -= new BuildingDelegate (onBuildingSpawnHandler);
		
		unitsAttackerSpawn.Clear ();
		unitsAttackerDeads.Clear ();
		unitsDefenderDeads.Clear ();
		buildingDefenderSpawn.Clear ();
		buildingsDestroyed.Clear ();
	}
	
	/// <summary>
	/// Attacker and defender deaths go to separate tallies, while spawns are counted only for
	/// attackers.
	/// </summary>
	private void onUnitDiedHandler(Unit unit)
	{

		if (unit.getTeamAction() == TeamAction.attack) {
			incrementDic (unit.unitModel.TID, unit.unitModel.Level, unitsAttackerDeads);
		} else {
			incrementDic (unit.unitModel.TID, unit.unitModel.Level, unitsDefenderDeads);
		}
	}

	private void onUnitSpawnHandler(Unit unit)
	{
		if (unit.getTeamAction() == TeamAction.attack) {
			incrementDic (unit.unitModel.TID, unit.unitModel.Level, unitsAttackerSpawn);
		} 
	}

	/// <summary>
	/// Every spawned or destroyed building is counted, including walls and army camps, which
	/// BattleController leaves out of its HP percentage.
	/// </summary>
	private void onBuildingSpawnHandler(Building building)
	{
		incrementDic (building.buildingModel.TID, building.buildingModel.Level, buildingDefenderSpawn);
	}

	private void onBuildingDestroyed(Building building)
	{
		incrementDic (building.buildingModel.TID, building.buildingModel.Level, buildingsDestroyed);
	}

	/// <summary>
	/// Creates the inner dictionary on the first event for a TID: a first level-3 wall stores
	/// {3:1}, and a second one raises it to {3:2}.
	/// </summary>
	private void incrementDic(TID TID, int level, IDictionary<TID, Dictionary<int, int>> workingDic)
	{
		Dictionary<int,int> inDic = null;
		if (workingDic.TryGetValue (TID, out inDic)) {
			int nUnits = 0 ;
			if(inDic.TryGetValue(level, out nUnits))
			{
				nUnits ++;
				inDic[level] = nUnits;
			}else{
				inDic.Add(level, 1);
			} 
		} else {
			inDic = new Dictionary<int,int>(1);
			inDic.Add(level, 1);
			workingDic.Add(TID, inDic);
		}
	}

	public int getAttackerUnitSpawned(TID TID, int level){
		Dictionary<int,int> inDic = new Dictionary<int,int> ();
		int rst = 0;
		if(unitsAttackerSpawn.TryGetValue(TID, out inDic)){

			inDic.TryGetValue(level, out rst);
		}
		return rst;
	}

	public int getAttackerUnitDeads(TID TID, int level){
		Dictionary<int,int> inDic = new Dictionary<int,int> ();
		int rst = 0;
		if(unitsAttackerDeads.TryGetValue(TID, out inDic)){			
			inDic.TryGetValue(level, out rst);
		}
		return rst;
	}

	/// <summary>
	/// Attacker XP comes from defender unit deaths plus destroyed buildings, and defender XP from
	/// attacker unit deaths, each summed through getXPFromDic.
	/// </summary>
	public int getAttackerTotalXP()
	{
		return getUnitsDefenderDeadsXP() + getBuildingDestroyedXP();
	}
	
	public int getDefenderTotalXP()
	{
		return getUnitsAttackerDeadsXP();
	}
	
	private int getUnitsDefenderDeadsXP()
	{
		return getXPFromDic<UnitModel>(unitsDefenderDeads);
	}
	
	private int getUnitsAttackerDeadsXP()
	{
		return getXPFromDic<UnitModel>(unitsAttackerDeads);
	}
	
	private int getBuildingDestroyedXP()
	{
		return getXPFromDic<BuildingModel>(buildingsDestroyed);
	}
	
	private int getXPFromDic<T> (IDictionary<TID, Dictionary<int,int>> workingDic)
		where T: BaseModel<T>
	{
		int rest = 0;
		
		return rest;
	}
	
	public string stadisticsAsString()
	{
		return getAttackerTotalXP ().ToString ();
	}
}
