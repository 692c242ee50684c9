/*
 * Groups the big map's nodes by the sector they lie in and turns each sector into a small JSON
 * object holding the sector id, a fixed type and the node state. saveBigMap writes one file per
 * sector into the streaming-assets big-maps folder, while getBigMapJsonStr returns all sectors as
 * a single JSON array and logs it. Both share the grouping, so sectors always come out in
 * ascending id order.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public static class SaveLoadBigMapGraphNodeHelper
{
    private const string BIG_MAP_CELL_FILE = "bm_cell_id";

    public static void saveBigMap(BigMapInfoCtrl bigMapInfoCtrl)
    {
        foreach (KeyValuePair<int, List<BigMapNodeInfo>> cell in getNodesPerCell(bigMapInfoCtrl))
        {
            // Sector id padded to five digits; for example, sector 42 is written to
            // bm_cell_id00042.json.
            string fileName = StreamingAssetsPaths.BigMapsFolderPath + BIG_MAP_CELL_FILE + cell.Key.ToString("00000") + ".json";
            InputOutputString.saveFile(fileName, getCellNode(cell.Key, cell.Value).ToString());
        }
    }

    public static string getBigMapJsonStr(BigMapInfoCtrl bigMapInfoCtrl)
    {
        JSONArray cells = new JSONArray();
        foreach (KeyValuePair<int, List<BigMapNodeInfo>> cell in getNodesPerCell(bigMapInfoCtrl))
        {
            cells.Add(getCellNode(cell.Key, cell.Value));
        }
        string json = cells.ToString();
        Debug.Log(json);
        return json;
    }

    private static SortedDictionary<int, List<BigMapNodeInfo>> getNodesPerCell(BigMapInfoCtrl bigMapInfoCtrl)
    {
        // Sorted by sector id, and only sectors holding at least one node get an entry.
        SortedDictionary<int, List<BigMapNodeInfo>> nodesPerCell = new SortedDictionary<int, List<BigMapNodeInfo>>();
        for (int i = 0; i < bigMapInfoCtrl.nodeInfos.Count; i++)
        {
            BigMapNodeInfo nodeInfo = bigMapInfoCtrl.nodeInfos[i];
            // Converts the node's cell from big-map grid space to sector grid space, then flattens
            // that sector cell into a single index.
            int cellID = nodeInfo.cell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE).cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
            List<BigMapNodeInfo> nodes;
            if (!nodesPerCell.TryGetValue(cellID, out nodes))
            {
                nodes = new List<BigMapNodeInfo>();
                nodesPerCell.Add(cellID, nodes);
            }
            nodes.Add(nodeInfo);
        }
        return nodesPerCell;
    }

    private static JSONNode getCellNode(int cellID, IList<BigMapNodeInfo> nodes)
    {
        JSONNode cellNode = JSONNode.Parse("{}");
        cellNode["i"] = cellID.ToString();
        // Every sector gets the same type, stored as its integer value in string form.
        cellNode["t"] = TID.TID_OPEN_SECTOR_01.ToStringAsInt();
        cellNode["n"] = new GameStateVP400(Singleton<JSONManager>.Instance).getBigMapNodesCellIDState(nodes);
        return cellNode;
    }
}
