/// <summary>
/// A wall piece: a building drawn with a BuildingWallGraphic (its connectors to the next pieces).
/// </summary>
public class Wall : Building
{
    private BuildingWallGraphic _graphics;

    public void setGraphics(BuildingWallGraphic graphics)
    {
        _graphics = graphics;
    }
}
