/// <summary>
/// Listened building with no members beyond those of ListenedBuilding.
/// </summary>
public class SpellHouse : ListenedBuilding
{
}
