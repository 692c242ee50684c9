/**
* Basically search a target.
*/
public class MeleeUnitSearchTerminationPolices:IUnitSearchTerminationPolices{
	private Unit owner;
	
	public MeleeUnitSearchTerminationPolices(Unit owner){
		this.owner=owner;
	}
	
	public bool satisfiesBuilding(NavGrid grid,Building building,int height,int width,bool includeCorners,Side sides){
		// Unlike the ranged policy, the team action must also be attack. The tactical-position
		// query runs only when sensor memory does not already mark the building attackable.
		return owner.getTeamAction()==TeamAction.attack&&(owner.getSensorMem().isEntityAttacable(building)||owner.convatRangeBehavior.getTacticalPosition(owner,building,sides)!=null);
	}
	
	/// <summary>
	/// Ranges are never taken into account, and satisfiesRange always answers false.
	/// </summary>
	public bool takeAccountRanges(){
		return false;
	}
	
	public bool satisfiesRange(int range){
		return false;
	}
}
