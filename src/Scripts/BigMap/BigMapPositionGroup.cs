/*
 * An ordered, duplicate-free list of move infos that share a map position. List order sets each
 * member's place: getCardinalOrder returns its index, and getOffsetOrder adds up the radii of the
 * members ahead of it, so they spread out. applyBoost flags every member for the next frame.
 * Instances come only from create, which sets up the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigMapPositionGroup
{
	IList<BigMapMoveInfo> moveInfos;
	
	protected BigMapPositionGroup(){}

	public static BigMapPositionGroup create(BigMapMoveInfo moveInfo = null)
	{
		var res = new BigMapPositionGroup();
		res.moveInfos = new List<BigMapMoveInfo>();
		if(moveInfo != null)
			res.add(moveInfo);
		return res;
	}

	public BigMapMoveInfo getMoveInfo(TID TID)
	{
		for(var i = 0; i < moveInfos.Count; i++)
		{
			var mi = moveInfos[i];
			if(mi.moveTID == TID)
				return mi;
		}
		return null;
	}

	public void applyBoost()
	{
		for(var i = 0; i < moveInfos.Count; i++)
		{
			moveInfos[i].applyBoostNextFrame = true;
		}
	}
	public BigMapPositionGroup add(BigMapMoveInfo moveInfo)
	{
		// Duplicates are found with List.Contains; adding one returns the group unchanged.
		if(!moveInfos.Contains(moveInfo))
			moveInfos.Add(moveInfo);
		return this;
	}

	public BigMapPositionGroup insert(int pos, BigMapMoveInfo moveInfo)
	{
		if(!moveInfos.Contains(moveInfo))
			moveInfos.Insert(pos, moveInfo);
		return this;
	}

	public int getCardinalOrder(BigMapMoveInfo moveInfo)
	{
		for (int i = 0; i < moveInfos.Count; i++)
		{
			if(moveInfo == moveInfos[i])
				return i;
		}
		// Throws when the move info is not a member.
		throw new UnityException("MoveInfo not found in this BigMapPositionGroup");
	}

	public float getOffsetOrder(BigMapMoveInfo moveInfo)
	{
		float res = 0;
		var count = moveInfos.Count;
		for (int i = 0; i < count; i++)
		{
			var tmp_mov = moveInfos[i] ;
			// Only the members ahead are added, so the first member gets 0.
			if(moveInfo == moveInfos[i])
				break;
			
			res += getOffsetOrd(tmp_mov);
		}
		return res;
	}

	float getOffsetOrd(BigMapMoveInfo info)
	{
		float res = 0;
		if(info.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
		   ||info.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY)
		{
			// Scout and army TIDs are cast to BigMapUnitMoveInfo, so those moves must be of that
			// type.
			var umi = (BigMapUnitMoveInfo)info;
			var uic = umi.unitInfoController;
			var tids = uic.getTIDs();
			for (int i = 0; i < tids.Count; i++)
			{
				var tid = tids[i];
				var count = uic.getCount(tid);
				var level = DataPersistent.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
				var unitModel = BaseModel<UnitModel>.getByTID(tid, level);
				
				// Integer division sets the number of map figures, at least 1. For example, 25
				// units with a MapRepresentation of 10 give 2, adding 2/3 of BIG_MAP_UNIT_RAD.
				var cn = Mathf.Max(1, count / unitModel.MapRepresentation);
				if(cn > 3)
				{
					res += (cn / 3f) * BaseModel<GlobalsModel>.FindByName("BIG_MAP_UNIT_RAD").FloatValue;
				}
				else
					res += (cn / 3f) * BaseModel<GlobalsModel>.FindByName("BIG_MAP_UNIT_RAD").FloatValue;
			}
		}
		else if(info.moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE)
		{
			// A resource move adds a fixed radius; any other TID adds nothing.
			res += BaseModel<GlobalsModel>.FindByName("BIG_MAP_RESOURCE_RAD").FloatValue;
		}
		else if(info.moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE)
		{
			res += BaseModel<GlobalsModel>.FindByName("BIG_MAP_CHEST_RAD").FloatValue;
		}
		return res;
	}

}
