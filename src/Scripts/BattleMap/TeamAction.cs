/// <summary>
/// What a team does on the battle map: the attacker's units attack, the defender's units and buildings defend.
/// </summary>
public enum TeamAction
{
    attack,
    defend
}
