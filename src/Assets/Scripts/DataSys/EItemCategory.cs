/// <summary>
/// Item categories; SIZE comes last with value 3, the number of entries before it.
/// </summary>
public enum EItemCategory {
	UNITS,
	BUILDINGS,
	BUFF,
	SIZE
}
