using System.Collections.Generic;

/**
 * Holds the registered Queries by ID and by name. A name keeps its ID while the library lives,
 * so the IDs given to the entities stay valid between battles.
 */
public class QueryLibrary
{
    private List<Query> queries;
    private Dictionary<string, int> queryIDs;

    public QueryLibrary()
    {
        queries = new List<Query>();
        queryIDs = new Dictionary<string, int>();
    }

    /**
     * Puts every registered query back to its defaults
     */
    public void init()
    {
        for (int i = 0; i < queries.Count; i++)
        {
            queries[i].reset();
        }
    }

    /**
     * The ID of the query with this name; the query is registered when it isn't yet
     */
    public int getQueryID(string name)
    {
        int id;
        if (!queryIDs.TryGetValue(name, out id))
        {
            id = queries.Count;
            queries.Add(new Query(id, name));
            queryIDs.Add(name, id);
        }
        return id;
    }

    public Query getQuery(int id)
    {
        return queries[id];
    }
}
