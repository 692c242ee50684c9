/// <summary>
/// A node of a graph, known by its index in the graph.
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
