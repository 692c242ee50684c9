/**
* It has attack range of 2 tiles since it is a 3x3 melee unit.
*/

public class BigMeleeCombatRange:CombatRangeBehavior{
	public BigMeleeCombatRange(BattleMap battleMap,string ownerName,int aggroRange,int attackRange):base(battleMap,ownerName,aggroRange,attackRange){
	}
	public override bool isTargetAttackable(Point cell,int width,int height,Point cellOther,int widthOther,int heightOther){
		// Reach is a constant 2-tile ellipse around both footprints, whatever attackRange the
		// constructor received.
		return TileUtils.insideRangeEllipse(cell,width,height,cellOther,widthOther,heightOther,2,Comparation.lessOrEqual);
	}
	public override bool isTargetAttackable(int cx,int cy,int width,int height,int tx,int ty,int tWidth,int tHeight){
		return TileUtils.insideRangeEllipse(cx,cy,width,height,tx,ty,tWidth,tHeight,2,Comparation.lessOrEqual);
	}
	/// <summary>
	/// Buildings are judged by BuildingExtensions.isBuildingAttackable, which receives this range
	/// object and the owner. Any other entity goes through the footprint overload using the
	/// collision width and height of both entities.
	/// </summary>
	public bool isTargetAttackable(Unit owner,BattleMapGameEntity target){
		bool result=false;
		if(PathFinderExtensions.isAnyBuilding(target.getCommonModel().getTID()))
			result=BuildingExtensions.isBuildingAttackable((Building)target,this,owner);
		else
			result=isTargetAttackable(owner.cell.x,owner.cell.y,owner.cellsCollW,owner.cellsCollH,target.cell.x,target.cell.y,target.cellsCollW,target.cellsCollH);
		return result;
	}
	/// <summary>
	/// A DefenseBuilding as owner can never attack through this range.
	/// </summary>
	public bool isTargetAttackable(DefenseBuilding owner,BattleMapGameEntity target){
		return false;
	}
	public override PointMetadata getTacticalPosition(BattleMapGameEntity owner,BattleMapGameEntity target,Side sides){
		TacticalPositionSystem tps=owner.battleMap.getTPS();
		int queryID=0;
		// For a subset of sides, the shared some-sides query is reused. Its
		// sides_from_attentionTarget value is overwritten before querying, so it holds whatever
		// the last caller wrote.
		if(SideUtils.isAllSides(sides))
			queryID=allSidesQueryID;
		else{
			queryID=someSidesQueryID;
			Query query=tps.getQuery(queryID);
			query.genericShortDic["sides_from_attentionTarget"]=(short)(int)sides;
		}
		return tps.query(queryID,owner,target);
	}
}
