// BuildingFactory finds it by its model's name
public class TownHall : Building
{
}
