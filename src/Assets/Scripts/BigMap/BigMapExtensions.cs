using UnityEngine;



public static  class BigMapExtensions 
{
	public static float getDuration(TID moveTID, Point origin, Point dest)
	{
		int numTiles = origin.dist(dest);
		return numTiles * getDisplacementTime(moveTID);
	}

	public static Vector2 dir(Point origin, Point dest)
	{
		Vector2 worldOri = GridExtensions.gridSpaceToWorldSpace(origin, Constants.BIG_MAP_GRID_SPACE);
		Vector2 worldDes = GridExtensions.gridSpaceToWorldSpace(dest,Constants.BIG_MAP_GRID_SPACE);
		return (worldDes - worldOri).normalized;
	}

	/**
	 * We have to use static call to BaseModel<GlobalsModel> because the models arent in sync in the instantiation.
	 * What i mean, sometimes this methods are called before any object(Not in MVC) loads its info from serverData.  
	 */
	public static float getDisplacementTime(TID moveTID)
	{
		switch (moveTID)
		{
		case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
			return BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_SCOUT_SEC_PER_TILE", 1).FloatValue;
		case TID.TID_BIG_MAP_MOVABLE_BASE:
			return BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BASE_SEC_PER_TILE", 1).FloatValue;

		default:
			return  BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_DEFAULT_SEC_PER_TILE", 1).FloatValue; 
		}

	}



	public static float getNormalizedDone(BigMapMoveInfo moveInfo)
	{
		return moveInfo.elapsedMove/moveInfo.durationMove;
	}
	
	public static float getNormalizedRemaining(this BigMapMoveInfo moveInfo)
	{
		return getNormalizedDone(moveInfo);
	}


	public static int getBigMapMoveInfoCost(this BigMapMoveInfo moveInfo)
	{
		int cost = 0;
		bool comingBack = moveInfo.comingBack;
		switch (moveInfo.moveTID)
		{
		    case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
		    case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
		    if (comingBack)
		    {
		        //If moveinfo comes back with a caravan, calculate cost from resource moveinfo rewards
		        bool notEmpty = !(moveInfo.posGroup == null);
		        int loot = 0;
		        if (notEmpty)
		        {
		            BigMapResourceMoveInfo resMoveInfo =
		                (BigMapResourceMoveInfo) moveInfo.posGroup.getMoveInfo(TID.TID_BIG_MAP_MOVABLE_RESOURCE);
		            if (resMoveInfo != null)
		            {
		                loot = resMoveInfo.goldReward + resMoveInfo.foodReward;
		            }

		        }

		        cost = GlobalsModel.getGemsForMarchCaravanResourceLoot(loot);
		    }
		    else
		    {
		        //Ready to fight
		        //Use BigMapUnitMoveInfo housingspace
		        BigMapUnitMoveInfo bigMapUnitMoveInfo = (BigMapUnitMoveInfo) moveInfo;
		        int housingSpace = bigMapUnitMoveInfo.unitInfoController.getHousingSpace();
		        cost = GlobalsModel.getGemsForMarchHousingSpace(housingSpace);
		    }
		    break;


		    case TID.TID_BIG_MAP_MOVABLE_RESOURCE:

		    //Use BigMapResourceMoveInfo gold and food rewards
		    BigMapResourceMoveInfo resMoveInfo2 = (BigMapResourceMoveInfo) moveInfo;
		    int loot2 = resMoveInfo2.goldReward+resMoveInfo2.foodReward;
		    cost = GlobalsModel.getGemsForMarchCaravanResourceLoot(loot2);
		    Debug.Log("COST: MISSING TAKE ACCOUNT CHESTS");
		    break;

		    case TID.TID_BIG_MAP_MOVABLE_BASE:
		    cost = BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BASE_BOOST_COST", 1).NumberValue;
		    break;



		}
		return cost;
	}
	

}
