/*
 * Collects key/value pairs in insertion order through chained append calls; getQuery then copies
 * them into a dictionary wrapped in a BigMapQuery.
 */
using System.Collections.Generic;

public class BigMapQueryBuilder
{
    private IList<KeyValuePair<string, string>> tmp = new List<KeyValuePair<string, string>>();

    public BigMapQueryBuilder(string key, string value)
    {
        append(key, value);
    }

    public BigMapQueryBuilder()
    {
    }

    public BigMapQuery getQuery()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(tmp.Count);

        for (int i = 0; i < tmp.Count; i++)
        {
            // Dictionary.Add throws ArgumentException for a key appended twice, so each key may be
            // appended only once.
            parameters.Add(tmp[i].Key, tmp[i].Value);
        }

        return new BigMapQuery(parameters);
    }

    public BigMapQueryBuilder append(string key, string value)
    {
        tmp.Add(new KeyValuePair<string, string>(key, value));
        return this;
    }
}
