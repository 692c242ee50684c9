/// <summary>
/// Big-map graph node with a grid cell; init stores its map and bounding radius before the base
/// init.
/// </summary>
public abstract class GraphNodeEntity : BaseGameEntity
{
	public Point cell;
	protected BigMap world;
	protected float boundingRad;

	public bool init(BigMap world, float boundingRad, int id)
	{
		this.world = world;
		this.boundingRad = boundingRad;
		return init(id);
	}
}
