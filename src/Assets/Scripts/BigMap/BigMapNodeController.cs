/*
 * Keeps a working list of nodes whose model TID marks them as a destroyed or respawning PvE node,
 * filled from a batch of node infos by addNeedToSpawnAndDestroyedNodeInfos; destroyNode queues
 * entries in a separate delete list.
 */
using System.Collections.Generic;
using UnityEngine;
public class BigMapNodeController
{
    private List<BigMapNodeInfo> pveInfoToCheck;
    private List<BigMapNodeInfo> pveInfosToDelete;

    public BigMapNodeController(BigMap bigMap)
    {
        pveInfoToCheck = new List<BigMapNodeInfo>();
        pveInfosToDelete = new List<BigMapNodeInfo>();
    }

    public void update(float dt)
    {
    }

    private void destroyNode(BigMapNodeInfo pveNodeInfo)
    {

        pveInfosToDelete.Add(pveNodeInfo);
    }

    public void addNeedToSpawnAndDestroyedNodeInfos(IList<BigMapNodeInfo> nodeInfos)
    {
        // Both lists are emptied first, so each call replaces the previous batch instead of adding
        // to it.
        clear();

        for (int i = 0; i < nodeInfos.Count; i++)
        {
            var e = nodeInfos[i];

            if (e.model.TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED ||
                e.model.TID == TID.TID_BIG_MAP_NODE_PVE_RESPAWN)
            {

                pveInfoToCheck.Add(e);
            }
        }
    }

    private void clear()
    {
        pveInfoToCheck.Clear();
        pveInfosToDelete.Clear();
    }
}
