/// <summary>
/// Wall building that only stores the wall graphic handed to it.
/// </summary>
public class Wall : Building
{
    private BuildingWallGraphic _graphics;

    public void setGraphics(BuildingWallGraphic graphics)
    {
        _graphics = graphics;
    }
}
