/// <summary>
/// Marks a team's role, attack or defend, as returned by Team.getTeamAction.
/// </summary>
public enum TeamAction
{
    attack,
    defend
}
