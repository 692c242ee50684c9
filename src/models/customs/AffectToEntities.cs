/// <summary>
/// Which kinds of entity something applies to: units, buildings or both.
/// </summary>
public enum AffectToEntities
{
	Units,
	Buildings,
	Both
}
