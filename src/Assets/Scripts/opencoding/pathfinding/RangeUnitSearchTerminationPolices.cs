/// <summary>
/// Search-termination rules for a ranged unit. A building satisfies the search when sensor memory
/// marks it attackable or a tactical position toward it exists. A candidate range satisfies the
/// search when it does not exceed the range given at construction.
/// </summary>
public class RangeUnitSearchTerminationPolices:IUnitSearchTerminationPolices{
	private Unit owner;
	private int range;
	
	public RangeUnitSearchTerminationPolices(Unit owner,int range){
		this.owner=owner;
		this.range=range;
	}
	
	public bool satisfiesBuilding(NavGrid grid,Building building,int height,int width,bool includeCorners,Side sides){
		bool result=owner.getSensorMem().isEntityAttacable(building);
		return result||owner.convatRangeBehavior.getTacticalPosition(owner,building,sides)!=null;
	}
	
	public bool takeAccountRanges(){
		return true;
	}
	
	public bool satisfiesRange(int range){
		return this.range>=range;
	}
}
