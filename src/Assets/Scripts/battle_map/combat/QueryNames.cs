/**
* Names of the registered queries of the TacticalPositionSystem. A name holding "<entity_name>" exists once per entity type.
*/
public static class QueryNames{
	public const string ENTITY_NAME="<entity_name>";
	public const string RANGE_SPOTS_OF_TARGET="Query_<entity_name>_Range_Spots_Of_Target";
	public const string RANGE_SIDE_SPOTS_OF_TARGET="Query_<entity_name>_Range_Side_Spots_Of_Target";

	public static string constructQueryOfEntity(string entityName,string queryName){
		return queryName.Replace(ENTITY_NAME,entityName);
	}
}
