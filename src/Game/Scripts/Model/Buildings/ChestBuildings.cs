/// <summary>
/// A treasure chest building of a PVE node; BuildingFactory finds it by its model's name ("Chest Buildings").
/// </summary>
public class ChestBuildings : Building
{
}
