/// <summary>
/// Tests small-unit melee reach as adjacency between two tile rectangles, without using the aggro
/// or attack range. Buildings are delegated to BuildingExtensions. Tactical positions come from the
/// all-sides query or from the some-sides query with the requested sides written into it.
/// </summary>
public class SmallMeleeCombatRange:CombatRangeBehavior{
	public SmallMeleeCombatRange(BattleMap battleMap,string ownerName,int aggroRange,int attackRange):base(battleMap,ownerName,aggroRange,attackRange){
	}
	public override bool isTargetAttackable(Point cell,int width,int height,Point cellOther,int withOther,int heightOther){
		return isTargetAttackable(cell.x,cell.y,width,height,cellOther.x,cellOther.y,withOther,heightOther);
	}
	/**
	* Given two cells rectangles. Checks if isn't in diagonal considering its height and width and then checks every posible diagonal.
	*/
	public override bool isTargetAttackable(int cx,int cy,int width,int height,int tx,int ty,int tWidth,int tHeight){
		// Distances are made absolute. The quadrant tests below decide whether the owner's or the
		// target's size bounds each axis.
		int dx=tx-cx,dy=ty-cy;
		dx=dx<0?-dx:dx;
		dy=dy<0?-dy:dy;
		// Example: owner at (3,5), 2x2, and a 1x1 target at (5,4) give dx=2, dy=1. Here cx<=tx and
		// cy>=ty, so width 2 and tHeight 1 bound the axes, and the target is reachable. A target
		// at (6,5) gives dx=3>2, so it is not reachable.
		if(cx<=tx){
			if(cy>=ty){
				if(dx<=width&&dy<=tHeight)
					return true;
			}
			else if(dx<=width&&dy<=height)
				return true;
		}
		else if(cy>=ty){
			// Target at smaller x and not greater y: the target's own width and height bound both
			// axes.
			if(dx<=tWidth&&dy<=tHeight)
				return true;
		}
		else if(dx<=tWidth&&dy<=height)
			return true;
		// Past the chosen width or height on either axis, the target is out of reach.
		return false;
	}
	public bool isTargetAttackable(Unit owner,BattleMapGameEntity target){
		bool result=false;
		if(PathFinderExtensions.isAnyBuilding(target.getCommonModel().getTID()))
			result=BuildingExtensions.isBuildingAttackable((Building)target,this,owner);
		else
			result=isTargetAttackable(owner.cell.x,owner.cell.y,owner.cellsCollW,owner.cellsCollH,target.cell.x,target.cell.y,target.cellsCollW,target.cellsCollH);
		return result;
	}
	/// <summary>
	/// A DefenseBuilding as owner is never able to attack with this range.
	/// </summary>
	public bool isTargetAttackable(DefenseBuilding owner,BattleMapGameEntity target){
		return false;
	}
	public override PointMetadata getTacticalPosition(BattleMapGameEntity owner,BattleMapGameEntity target,Side sides){
		TacticalPositionSystem tps=owner.battleMap.getTPS();
		int queryID=0;
		if(SideUtils.isAllSides(sides))
			queryID=allSidesQueryID;
		else{
			// The some-sides query is shared, so the sides value written into it stays until the
			// next caller overwrites it.
			queryID=someSidesQueryID;
			Query query=tps.getQuery(queryID);
			query.genericShortDic["sides_from_attentionTarget"]=(short)(int)sides;
		}
		return tps.query(queryID,owner,target);
	}
}
