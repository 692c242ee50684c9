/// <summary>
/// A building that holds units of its own on the battle map (the DefenseArmy squad).
/// </summary>
public interface IUnitHolder
{
}
