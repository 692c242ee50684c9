// BuildingFactory finds it by its model's name
public class ChestBuildings : Building
{
}
