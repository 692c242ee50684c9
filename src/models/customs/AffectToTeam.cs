/// <summary>
/// Which team something applies to: its own, the enemy or both.
/// </summary>
public enum AffectToTeam
{
	Own,
	Enemy,
	Both
}
