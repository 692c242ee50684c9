/// <summary>
/// Which entities a spell's trigger acts on (SpellModel.AffectEntities).
/// </summary>
public enum AffectToEntities
{
	Units,
	Buildings,
	Both
}
