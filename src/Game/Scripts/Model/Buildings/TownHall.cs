/// <summary>
/// The main building of a village; BuildingFactory finds it by its model's name.
/// </summary>
public class TownHall : Building
{
}
