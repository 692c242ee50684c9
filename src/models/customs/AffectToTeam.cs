/// <summary>
/// Which team a spell's trigger acts on (SpellModel.AffectTeam).
/// </summary>
public enum AffectToTeam
{
	Attacker,
	Defender,
	Both
}
