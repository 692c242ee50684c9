/// <summary>
/// Graph node that holds only the integer index given at construction.
/// </summary>
public class GraphNode
{
	private int index;

	public GraphNode(int index)
	{
		this.index = index;
	}

	public int getIndex()
	{
		return index;
	}
}
