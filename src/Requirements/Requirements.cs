using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Requirements : Singleton <Requirements>
{
	public enum ERequisites
	{
		PERFECT,
		NO_RESOURCE,	        /**< Refers when the player are missing required resources. */
		NO_MAIN_BASE_LEVEL,     /**< When the player the main base don't allow build that model. */
		NO_BUILDER_FREE			/**< When the player don't have builder free. */
	};

	BuildingManager		_buildingManager;

	void Awake()
	{
		_buildingManager		= Singleton<BuildingManager>.Instance;
	}

	// ---------------------RESOURCE---------------------

	/**
	* Compare the resource needs with the maximum value.  Useful for upgrades that will increment the maximum
	* value of the resource.
	* @param resource The resource type
	* @param amount The resource amount that wants compare
	* @return Return a boolean, if the maximum value of the resource is enough.
	*/
	public bool haveEnoughResourceMaximum(EResource resource, int amount)
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer()
			.getResourceM().getMaxValue(resource) >= amount;
	}

	public bool haveEnoughEmptyResource(EResource resource, int currentResource)
	{
		bool _res				= currentResource <= (
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource)
			- Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resource));

		return _res;
	}
	/**
	* Compare the resource needs that the player has.
	* If have a big amount that need it returns true, but if have less that the needed returns false
	* @param resource The resource type
	* @param currentResource The resource amount that wants compare
	* @return Return a boolean, if the amount are compatible with to satisfy the resource needs.
	*/
	public bool haveEnoughResource(EResource resource, int currentResource)
	{
		return currentResource <= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resource);
	}

	// ---------------------BUILDINGS ---------------------

	/**
	* Compare if the building needs a specific building level for be created, this should be use in order
	* to create walls, traps, etc.
	* @param model what is the model that wants to be created
	* @param tidBuilding the minimum building used for compare the main building 
	* is found then it compares the levels, otherwise it returns true.
	* @return Return a boolean, if the main building level needed is enough for create the building.
	*/
	public bool haveEnoughBuildingLevel(ICommonModel model, TID tidBuilding = TID.TID_BUILDING_TOWN_HALL)
	{
		if (model.getTID() == TID.TID_BUILDING_TOWN_HALL)
		{
			return true;
		}
		
		IList<Building>		listBuildings		= Singleton<BattleMap>.instance.getAllBuidingsByType(tidBuilding);
		if (listBuildings.Count == 0) {
			return true;
		}

		int 	buildingLevel		= listBuildings[0].getCommonModel().getLevel();

		return model.getTHLevel() <= buildingLevel;
	}

	public bool haveEnoughBuildingAmount (ICommonModel commonModel)
	{
		int maxBuildingsAmount	= TownHallLevelModel
			.getMaxBuildingPerTHLevel(commonModel, _buildingManager.getMainBaseLevel());

		if (maxBuildingsAmount >= _buildingManager.getAmountBuilt(commonModel.getTID()) + 1)
		{
			return true;
		}
		return false;
	}

	// ---------workers

	public bool thereAreFreeBuilder()
	{
		bool	freeBuilder		= _buildingManager.getWorkersManager().hasFreeBuilder();
		return freeBuilder;
	}

	// ---------------------UNITS---------------------

	public bool haveEnoughUnitLevel()
	{
		return true;
	}

	public int getNextTownHallLevelforBuildMore(ICommonModel commonModel)
	{
		int	currentTownHallLevel		= _buildingManager.getMainBaseLevel();
		int maxPerTownHall				= TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, currentTownHallLevel);
		int maxPerTownHallNext			= maxPerTownHall;

		ICommonModel TownHallModel			= BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_TOWN_HALL, 1);
		int townHallLastLevel				= TownHallModel.getLastLevel().getLevel();

		for (int i = currentTownHallLevel; maxPerTownHallNext <= maxPerTownHall && i < townHallLastLevel; ++i)
		{
			++currentTownHallLevel;
			maxPerTownHallNext			= TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, currentTownHallLevel);
		}
		if (maxPerTownHallNext == maxPerTownHall && currentTownHallLevel == townHallLastLevel)
		{
			currentTownHallLevel			= 0;
		}
		return currentTownHallLevel;
	}

	public int getMaxAmountOfBuildingByTownHallLevel(ICommonModel commonModel, int townHallLevel)
	{
		int maxBuildingsAmount	= 0;

		maxBuildingsAmount		= TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, townHallLevel);
		return maxBuildingsAmount;
	}

	public int getMaxAmountOfBuilding(ICommonModel commonModel)
	{
		int maxBuildingsAmount	= TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, _buildingManager.getMainBaseLevel());
		return maxBuildingsAmount;
	}

	public int getLevelRequiredToUnit(TID tid, int level)
	{
		UnitModel model			= BaseModel<UnitModel>.getByTID(tid, level);
		return model.BuildingUnlockLevel;
	}

	public int getTownHallLevelRequired(TID tidBuilding, int level)
	{
		BuildingModel model		= BaseModel<BuildingModel>.getByTID(tidBuilding, level);
		return model.TownHallLevel;
	}

	public bool canBuildUnit(TID tid, int unitLevel, int buildingLevel)
	{
		return BaseModel<UnitModel>.getByTID(tid, unitLevel).BuildingUnlockLevel <= buildingLevel;
	}

	public bool canBuildSpell(TID tid, int buildingLevel)
	{
		int researchLevel		= Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);

		return BaseModel<SpellModel>.getByTID(tid, researchLevel).SpellHouseLevel <= buildingLevel;
	}

	//--------- others

	public bool canRemoveEntityForestFull(BattleMapGameEntity battleMapEntity)
	{
		bool	removable			= true;
		
		if (battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_1
			|| battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_2
			|| battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_3)
		{
			EnvironmentEntity 	envEntity			= (EnvironmentEntity)battleMapEntity;
			removable										= envEntity.entityState != EntityProcessor.EntityState.Middle;
		}
		return removable;
	}
	
	public bool canRemoveEntityForestTHLevel(BattleMapGameEntity battleMapEntity, int townHallLevel)
	{
		bool	removable			= true;

		if (battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_1
			|| battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_2
			|| battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_3)
		{
			EnvironmentEntity 	envEntity			= (EnvironmentEntity)battleMapEntity;
			removable										= envEntity.envModel.TownHallLevel <= townHallLevel;
		}
		return removable;
	}
}
