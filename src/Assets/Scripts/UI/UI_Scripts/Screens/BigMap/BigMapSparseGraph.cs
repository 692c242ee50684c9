/*
 * Stores big-map node data in a sparse structure indexed three ways: by string ID, by grid cell,
 * and by sector index. It creates or recycles scene objects for those nodes on demand through a
 * factory. Nodes enter one at a time through addNodeInfo or in bulk per sector through
 * addNodeInfosBatch. createRepresentation turns a stored entry into a BigMapGraphNode, and
 * removeRepresentation hands that object back to the factory while keeping the data. The three
 * dictionaries share the same BMNode records, so adds and removals touch each index to keep them
 * aligned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BigMapSparseGraph {

    /// <summary>
    /// Index keyed by BigMapNodeInfo.ID; getNodesInfos and getBigMapGraphNodesCount read from this
    /// one.
    /// </summary>
    private IDictionary<string, BMNode> nodesByID;

    /// <summary>
    /// Maps a sector index to the nodes whose cell falls inside that sector; recycleNodesInCellIDs
    /// drops whole sectors through it.
    /// </summary>
    private IDictionary<int, List<BMNode>> nodesInCellID;

    /// <summary>
    /// Index by big-map grid cell; Dictionary.Add throws when a second node targets an occupied
    /// cell.
    /// </summary>
    private IDictionary<Point, BMNode> nodesByMapCell;

    /// <summary>
    /// Creates scene objects from node info and takes them back when a node stops being
    /// represented.
    /// </summary>
    private BigMapNodeFactory factory;

    public BigMapSparseGraph(BigMapNodeFactory factory) {
        nodesInCellID = new Dictionary<int, List<BMNode>>(9);
        nodesByID = new Dictionary<string, BMNode>();
        nodesByMapCell = new Dictionary<Point, BMNode>();
        this.factory = factory;
    }

    public bool contains(string nodeID)
    {
        return nodesByID.ContainsKey(nodeID);
    }

    public BigMapGraphNode getNode(string nodeID)
    {
        BMNode node = null;
        nodesByID.TryGetValue(nodeID, out node);
        // Returns null both for an unknown ID and for a known node that currently has no scene
        // object.
        return node != null ? node.node : null;
    }

    public BigMapGraphNode getNode(Point nodeCell)
    {
        BMNode node = null;
        if (nodesByMapCell.TryGetValue(nodeCell, out node))
            return node.node;
        else return null;
    }

    public BMNode getBMNode(Point nodeCell)
    {
        BMNode node = null;
        nodesByMapCell.TryGetValue(nodeCell, out node);
        return node;
    }

    public BigMapNodeInfo getNodeInfo(string nodeID)
    {
        BMNode node = null;
        if (nodesByID.TryGetValue(nodeID, out node))
        {
            return node.info;
        }
        else return null;
    }

    public BigMapNodeInfo getNodeInfo(Point nodeCell)
    {
        BMNode node = null;
        if (nodesByMapCell.TryGetValue(nodeCell, out node))
        {
            return node.info;
        }
        else return null;
    }

    public BMNode getBMNode(string nodeID)
    {
        BMNode node = null;
        nodesByID.TryGetValue(nodeID, out node);
        return node;
    }

    /// <summary>
    /// Indicates whether a node is represented as a BigMapGraphNode in the scene at the moment.
    /// <param name="nodeID">the node id is the string given by the BigMapNodeInfos</param>
    /// </summary>
    public bool isRepresented(string nodeID)
    {
        BMNode node = null;
        // Unknown IDs report false rather than throwing.
        if (nodesByID.TryGetValue(nodeID, out node)) return node.represented;
        else return false;
    }

    public IList<BigMapNodeInfo> getNodesInfos()
    {
        // Builds a new list on each call, in the dictionary's enumeration order, so callers may
        // change it freely.
        IList<BigMapNodeInfo> infos = new List<BigMapNodeInfo>(nodesByID.Count);
        foreach (var node in nodesByID.Values)
        {
            infos.Add(node.info);
        }
        return infos;
    }

    public void clearAll()
    {
        // Only represented nodes hold a scene object to hand back to the factory before the
        // indexes are emptied.
        foreach (BMNode node in nodesByID.Values)
        {
            if (node.represented)
            {
                factory.recycle(node.node);
            }
        }
        nodesByID.Clear();
        nodesByMapCell.Clear();
        nodesInCellID.Clear();
    }

    public IList<BigMapGraphNode> getNodesInCellID(int cellID)
    {
        IList<BMNode> nodes = getBMNodesInCellID(cellID);
        IList<BigMapGraphNode> gnodes = new List<BigMapGraphNode>(nodes.Count);
        for (int i = 0; i < nodes.Count; i++)
        {
            // Unrepresented nodes are skipped, so the result can be shorter than the sector's node
            // list.
            if (nodes[i].node != null)
            {
                gnodes.Add(nodes[i].node);
            }
        }
        return gnodes;
    }

    public IList<BigMapNodeInfo> getNodeInfosInCellID(int cellID)
    {
        IList<BMNode> nodes = getBMNodesInCellID(cellID);
        IList<BigMapNodeInfo> infos = new List<BigMapNodeInfo>(nodes.Count);
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].info != null)
            {
                infos.Add(nodes[i].info);
            }
        }
        return infos;
    }

    public IList<BMNode> getBMNodesInCellID(int cellID) {
        List<BMNode> bmnodes;
        // An unknown sector gets a fresh empty list that is not stored. A known sector returns the
        // live internal list, so changes made by the caller alter the index.
        if (!nodesInCellID.TryGetValue(cellID, out bmnodes)) {
            bmnodes = new List<BMNode>();
        }
        return bmnodes;
    }

    private int getCellID(Point nodeCell)
    {
        // Same sector computation as removeNodeFromStaticCells: grid cell to sector grid space,
        // then flattened to an integer index.
        Point p = nodeCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        return p.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
    }

    public BigMapGraphNode createRepresentation(Point cell)
    {
        BMNode node = null;
        // Only looks up an existing entry; an unknown cell yields null and creates nothing.
        bool cre = nodesByMapCell.TryGetValue(cell, out node);
        BigMapGraphNode resultNode = null;
        if (cre)
        {
            resultNode = represent(node);
        }
        return resultNode;
    }

    public BigMapGraphNode createRepresentation(string nodeId)
    {
        BMNode node = null;
        bool cre = nodesByID.TryGetValue(nodeId, out node);
        BigMapGraphNode resultNode = null;
        if (cre)
        {
            resultNode = represent(node);
        }

        return resultNode;
    }

    private BigMapGraphNode represent(BMNode outNode)
    {
        // A second call on a represented node returns the existing object instead of asking the
        // factory for another.
        if (!outNode.represented)
        {
            outNode.node = factory.createBigMapNode(outNode.info);
            outNode.represented = true;
        }
        return outNode.node;
    }

    /// <summary>
    /// The sector index is supplied by the caller rather than derived from each node's cell, and
    /// only the first size entries of nodeInfos are read; size of zero or less does nothing.
    /// </summary>
    public void addNodeInfosBatch(BigMapNodeInfo[] nodeInfos, int bigMapCellID, int size)
    {
        if (size > 0)
        {
            List<BMNode> nodes = null;
            if (!nodesInCellID.TryGetValue(bigMapCellID, out nodes))
            {
                nodes = new List<BMNode>(size);
                nodesInCellID.Add(bigMapCellID, nodes);
            }
            else
            {
                // The sector list already exists, so its capacity is grown ahead of the appends
                // below.
                nodes.Capacity += size;
            }

            for (int i = 0; i < size; i++)
            {
                if (nodeInfos[i] == null)
                {
                    // Null entries are logged and skipped; the rest of the batch continues.
                    Debug.Log(size + "  " + i + " is null");
                }
                else
                {
                    BMNode bmnode = new BMNode(nodeInfos[i]);
                    nodes.Add(bmnode);
                    // A duplicate ID makes Dictionary.Add throw, which is not caught here and ends
                    // the batch after this node was already appended to the sector list.
                    nodesByID.Add(nodeInfos[i].ID, bmnode);
                    try
                    {
                        // A duplicate cell is logged and skipped. The node stays in the sector
                        // list and ID index but cannot be found by cell.
                        nodesByMapCell.Add(nodeInfos[i].cell, bmnode);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("pos REPEATED " + nodeInfos[i].cell + "  nodeInfos[i] " + nodeInfos[i].ID + " in bigmapcell: " + bigMapCellID + " - " + e.ToString());
                        continue;
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Inserts or replaces by ID. An existing BMNode record is reused, so a scene object already
    /// attached to it survives the update.
    /// </summary>
    public string addNodeInfo(BigMapNodeInfo nodeInfo)
    {
        string nodeId = nodeInfo.ID;

        BMNode bmnode = null;
        bool exist = nodesByID.TryGetValue(nodeId, out bmnode);

        Vector2 worldCoordinate = nodeInfo.cell.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        // The sector is reached through world space here, unlike the direct grid-to-grid
        // conversion in removeNodeFromStaticCells.
        Point cell = worldCoordinate.worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        int cellID = cell.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);

        if (!exist)
        {
            bmnode = new BMNode();
        }
        else
        {
            // Must run before info is replaced, because removeNodeFromStaticCells and the cell
            // removal both read the old info.cell to find where the node was filed.
            removeNodeFromStaticCells(bmnode);
            nodesByMapCell.Remove(bmnode.info.cell);
        }

        bmnode.info = nodeInfo;
        // New records have no scene object and start unrepresented; reused ones keep their state.
        bmnode.represented = bmnode.node != null;

        List<BMNode> nodes = null;
        if (!nodesInCellID.TryGetValue(cellID, out nodes))
        {
            // A new sector list is registered here so later lookups and sector recycling find it.
            nodes = new List<BMNode>(10);
            nodesInCellID.Add(cellID, nodes);
        }

        nodes.Add(bmnode);
        // Indexer assignment rather than Add, so an existing ID is overwritten instead of
        // throwing.
        nodesByID[nodeId] = bmnode;
        // Throws if a different node already occupies the new cell.
        nodesByMapCell.Add(nodeInfo.cell, bmnode);
        return nodeId;
    }

    /// <summary>
    /// Destroys the real world node (GameObject) but keeps the info so the node can be recreated later.
    /// </summary>
    /// <param name="cell">The grid corrdinate of the node we want to hide.</param>
    public void removeRepresentation(Point cell)
    {
        BMNode node = null;
        bool we = nodesByMapCell.TryGetValue(cell, out node);

        // Only acts when a scene object exists; unknown cells and hidden nodes are left unchanged.
        if (we && node.represented)
        {
            node.represented = false;
            factory.recycle(node.node);
            node.node = null;
        }
    }

    /// <summary>
    /// Destroys the real world node (GameObject) but keeps the info so the node can be recreated later.
    /// <param name="nodeId">the nodeId of the node we want to hide</param>
    /// </summary> 
    public void removeRepresentation(string nodeID)
    {
        BMNode node = null;
        bool rep = nodesByID.TryGetValue(nodeID, out node);
        if (rep)
        {
            // Unlike the cell overload, this does not check represented and passes whatever node
            // holds, possibly null, to factory.recycle.
            BigMapGraphNode gNode = node.node;
            node.node = null;
            node.represented = false;
            factory.recycle(gNode);
        }
    }

    /// <summary>
    /// Destroy the currently represented node as well as all the node info.
    /// This operation cannot be undone and after calling this method the node will be completely destroyed
    /// and cannot be recreated.
    /// <param name="nodeID">the nodeId of the node we want to destroy</param>
    /// </summary>
    public void removeRepresentationOrDestroyNode(string nodeID, bool destroy = true)
    {
        // With destroy set, the node leaves all three indexes. Without it, only its scene object
        // is released and the data stays, as in removeRepresentation.
        BMNode node = null;
        bool rep = nodesByID.TryGetValue(nodeID, out node);
        if (rep)
        {

            BigMapGraphNode gNode = node.node;

            if (destroy)
            {
                nodesByID.Remove(nodeID);
                if (!nodesByMapCell.Remove(node.info.cell))
                {
                }

                // Reads node.info.cell to find the sector, so info must still be the one the node
                // was filed under.
                removeNodeFromStaticCells(node);

                if (node.represented)
                {
                    factory.recycle(gNode);
                }
            }
            else
            {
                factory.recycle(gNode);
                node.node = null;
                node.represented = false;
            }
        }
    }

    private void removeNodeFromStaticCells(BMNode bmNode)
    {
        // The sector is recomputed from the stored cell, so it matches where the node was added
        // only if info.cell has not changed since.
        Point cell = bmNode.info.cell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        int cellID = cell.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        List<BMNode> list = null;
        if (nodesInCellID.TryGetValue(cellID, out list))
        {
            list.Remove(bmNode);
        }
        else
        {
            // Reached when no list exists for the computed sector; the node is left untouched.
            Debug.LogError("This error still appearing");
        }
    }

    /// <summary>
    /// One record per node, shared by all three indexes. info holds the data, node the scene object
    /// or null, and represented marks whether node is live.
    /// </summary>
    public class BMNode
    {
        public BigMapGraphNode node;
        public BigMapNodeInfo info;
        public bool represented;
        public BMNode() { }

        public BMNode(BigMapNodeInfo info)
        {
            this.info = info;
        }
    }

    public int getBigMapGraphNodesCount()
    {
        // Counts every stored node, represented or not.
        return nodesByID.Count;
    }

    public void recycleNodesInCellIDs(int[] recycleIDs, int size)
    {
        // Only the first size entries are used, and negative IDs are skipped.
        for (int i = 0; i < size; ++i)
        {
            int id = recycleIDs[i];
            if (id >= 0)
            {
                List<BMNode> list = null;
                bool cont = nodesInCellID.TryGetValue(id, out list);
                
                if (cont)
                {
                    var n = list.Count;
                    // Each node in the sector is recycled if represented and dropped from the ID
                    // and cell indexes. The emptied list then stays registered under its sector
                    // for later adds.
                    while(n-- > 0)
                    {
                        BMNode node = list[n];
                        if (node.represented)
                        {
                            factory.recycle(node.node);
                        }
                        nodesByID.Remove(node.info.ID);
                        nodesByMapCell.Remove(node.info.cell);
                    }
                    list.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Returns false for an unknown ID. A represented node is updated in place through updateNode
    /// rather than recreated, and its sector and cell entries are not refiled.
    /// </summary>
    public bool updateNodeById(string nodeId, BigMapNodeInfo newNodeInfo)
    {
        bool result = false;
        BMNode n;
        if (nodesByID.TryGetValue(nodeId, out n))
        {
            n.info = newNodeInfo;
            if (n.represented)
            {
                n.node.updateNode(newNodeInfo);
            }
            result = true;
        }
        return result;
    }
}
