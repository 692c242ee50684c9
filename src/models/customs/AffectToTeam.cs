/// <summary>
/// Which team a spell's trigger acts on, seen from the team that casts it (SpellModel.AffectTeam).
/// </summary>
public enum AffectToTeam
{
	Own,
	Enemy,
	Both
}
