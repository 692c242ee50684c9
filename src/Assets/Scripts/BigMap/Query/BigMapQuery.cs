/*
 * Wraps the string key/value map that BigMapInfoCtrl.processQuery reads to filter node infos by
 * Name and TID.
 */
using System.Collections.Generic;

public class BigMapQuery
{
    public IDictionary<string, string> parameters;

    public BigMapQuery(Dictionary<string, string> parameters)
    {
        this.parameters = parameters;
    }

    public bool tryGetValue(string key, out string value)
    {
        return parameters.TryGetValue(key, out value);
    }
}
