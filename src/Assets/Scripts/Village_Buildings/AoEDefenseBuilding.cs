/// <summary>
/// A DefenseBuilding subtype that adds no members of its own.
/// </summary>
public class AoEDefenseBuilding : DefenseBuilding
{
}
