/// <summary>
/// A node of the big map's graph in the scene: an entity standing on a cell of the map, touched within its radius.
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
