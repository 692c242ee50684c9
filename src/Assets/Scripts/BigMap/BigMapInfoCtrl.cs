/*
 * Keeps an in-memory list of big-map node records and answers lookups over it. A lookup by ID
 * throws a UnityException on a miss, a lookup by grid cell returns null on a miss, and a query
 * filters on optional Name and TID values. Lookups scan the list linearly and return the first
 * match, so with duplicate IDs or cells the later entries are shadowed. removeAllNodeInfo is the
 * method that drops every entry sharing an ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class BigMapInfoCtrl
{
    public IList<BigMapNodeInfo> nodeInfos;

    public BigMapInfoCtrl()
    {
        this.nodeInfos = new List<BigMapNodeInfo>();
    }

    public void clearAll()
    {
        nodeInfos.Clear();
    }

    public BigMapNodeInfo getGraphNodeSavedInfo(string nodeID)
    {
        for (int i = 0; i < nodeInfos.Count; i++)
        {
            var info = nodeInfos[i];
            if (info.ID == nodeID)
                return info;
        }
        throw new UnityException("GraphNodeSavedInfo not found with nodeID " + nodeID);
    }
    public BigMapNodeInfo getGraphNodeSavedInfo(int cx, int cy)
    {

        for (int i = 0; i < nodeInfos.Count; i++)
        {
            var info = nodeInfos[i];
            if (info.cell.x == cx && info.cell.y == cy)
                return info;
        }
        return null;
    }
    public void addNodeInfo(BigMapNodeInfo nodeInfo)
    {
        nodeInfos.Add(nodeInfo);
    }
    public bool removeNodeInfo(BigMapNodeInfo nodeInfo)
    {
        return nodeInfos.Remove(nodeInfo);
    }
    public void removeAllNodeInfo(string ID)
    {
        // The index only advances when nothing is removed, because RemoveAt shifts the next entry
        // into slot i. For example, IDs [a, a, b] with ID a removes at index 0 twice and then
        // steps past b.
        for(int i = 0; i < nodeInfos.Count;)
        {
            if (nodeInfos[i].ID == ID)
                nodeInfos.RemoveAt(i);
            else
                i++;

        }
    }
    public IList<BigMapNodeInfo> processQuery(BigMapQuery query)
    {
        IList<BigMapNodeInfo> results = new List<BigMapNodeInfo>();
        string tid = null;
        string name = null;

        bool hasName = query.tryGetValue("Name", out name);
        bool hasTID = query.tryGetValue("TID", out tid);

        // The parsed value is only compared when hasTID is true.
        TID parsedTID = ParseUtils.parseEnum<TID>(tid, TID.TID_NONE.ToString());

        for (int i = 0; i < nodeInfos.Count; i++)
        {
            // Each filter is skipped when its key is absent, so an empty query returns every node.
            // With both keys present, a node must match both, and the Name comparison is
            // case-sensitive.
            if (hasName && !nodeInfos[i].model.Name.Equals(name))
                continue;

            if (hasTID && nodeInfos[i].model.TID != parsedTID)
                continue;

            results.Add(nodeInfos[i]);
        }
        return results;
    }
}
