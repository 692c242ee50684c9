/// <summary>
/// Decides whether an archer-style owner can hit a target. The target must lie inside the
/// attackRange ellipse around both footprints. When a minimum range is set, it must also lie
/// outside the minAttackRange ellipse, which leaves a ring of valid targets. Tactical positions
/// always come from the all-sides query.
/// </summary>
public class ArcherCombatRange:CombatRangeBehavior{
	public ArcherCombatRange(BattleMap battleMap,string ownerName,int aggroRange,int attackRange,int minAttackRange):base(battleMap,ownerName,aggroRange,attackRange){
		this.minAttackRange=minAttackRange;
	}
	public override bool isTargetAttackable(int cx,int cy,int width,int height,int tx,int ty,int widthOther,int heightOther){
		bool result=TileUtils.insideRangeEllipse(cx,cy,width,height,tx,ty,widthOther,heightOther,attackRange,Comparation.lessOrEqual);
		// A minAttackRange of zero or less turns off the inner cut-out. Example: attackRange 5 and
		// minAttackRange 2 accept a target inside the 5 ellipse but reject one inside the 2
		// ellipse.
		if(minAttackRange>0)
			result&=!TileUtils.insideRangeEllipse(cx,cy,width,height,tx,ty,widthOther,heightOther,minAttackRange,Comparation.lessOrEqual);
		return result;
	}
	public override bool isTargetAttackable(Point cell,int width,int height,Point cellOther,int widthOther,int heightOther){
		return isTargetAttackable(cell.x,cell.y,width,height,cellOther.x,cellOther.y,widthOther,heightOther);
	}
	/// <summary>
	/// The side argument is not used, so any side of the target is acceptable.
	/// </summary>
	public override PointMetadata getTacticalPosition(BattleMapGameEntity owner,BattleMapGameEntity target,Side side){
		TacticalPositionSystem tps=owner.battleMap.getTPS();
		return tps.query(allSidesQueryID,owner,target);
	}
}
