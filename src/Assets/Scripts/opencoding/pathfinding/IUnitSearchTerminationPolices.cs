/**
* When a unit's search for a target stops: at a building it accepts, or, if it takes account of ranges,
* at a cell inside a range it reaches.
*/
public interface IUnitSearchTerminationPolices{
	bool satisfiesBuilding(NavGrid grid,Building building,int height,int width,bool includeCorners,Side sides);
	bool takeAccountRanges();
	bool satisfiesRange(int range);
}
