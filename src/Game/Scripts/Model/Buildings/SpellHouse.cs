/// <summary>
/// The building that produces mana for spells; its HUD registers on it once the village is loaded.
/// </summary>
public class SpellHouse : ListenedBuilding
{
}
