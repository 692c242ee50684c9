/*
 * Builds big-map node layouts: the home node in the grid centre and, in generateCellMap, one
 * random PVE node per surrounding sector. Nodes are BigMapNodeInfo entries added to the nodeInfos
 * list of a new BigMapInfoCtrl. The home node takes the main player's ID and name, and every other
 * node gets an ID built from its model's export name and cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVEGenerator
{
    private const int numPlayersInCell = 1;

    public PVEGenerator()
    {
    }

    public BigMapInfoCtrl clearBigMapButHome()
    {
        BigMapNodeModel gridModelNone = BigMapNodeModel.getByTID(TID.TID_BIG_MAP_NODE_PVP, 1);

        BigMapInfoCtrl bigMapInfoHelper = new BigMapInfoCtrl();

        // The centre uses integer division, e.g. a 41 by 41 grid gives cell (20, 20).
        createNodeInfo(bigMapInfoHelper.nodeInfos, gridModelNone, TID.TID_NONE, new Point(Constants.BIG_MAP_GRID_SPACE.numCols/2, Constants.BIG_MAP_GRID_SPACE.numRows/2), numPlayersInCell,1, true);

        return bigMapInfoHelper;
    }

    public BigMapInfoCtrl generateCellMap()
    {
        BigMapInfoCtrl bigMapInfoHelper = new BigMapInfoCtrl();

		List<Point> cellsWithPlayer = new List<Point>();

		Point basePlayerPos;
		basePlayerPos = new Point();
		basePlayerPos.set(Constants.BIG_MAP_GRID_SPACE.numCols / 2,Constants.BIG_MAP_GRID_SPACE.numRows/2);

		Point tmp = new Point (basePlayerPos.x, basePlayerPos.y);
		cellsWithPlayer.Add(tmp);
		createNodeInfo(bigMapInfoHelper.nodeInfos, BigMapNodeModel.getByTID(TID.TID_BIG_MAP_NODE_PVP, 1), TID.TID_NONE, basePlayerPos, 1, 1, true);

		List<BigMapNodeModel> pveModels = BigMapNodeModel.getAllExcelRows().FindAll(m => m.isPVE());
		// The home cell is converted to sector coordinates so the loops can visit the eight
		// neighbouring sectors, each converted back to a big-map cell.
		Point homeSector = basePlayerPos.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		for (int x = -1; x <= 1; x++)
		{
			for (int y = -1; y <= 1; y++)
			{
				if (x == 0 && y == 0)
				{
					continue;
				}
				Point sectorCenter = (homeSector + new Point(x, y)).gridSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE, Constants.BIG_MAP_GRID_SPACE);
				for (int i = 0; i < numPlayersInCell; i++)
				{
					// Needs at least one PVE model; with none, index 0 is out of range.
					BigMapNodeModel model = pveModels[Random.Range(0, pveModels.Count)];
					// Extra nodes in one sector shift along x; with one per cell, only offset 0 is
					// used.
					createNodeInfo(bigMapInfoHelper.nodeInfos, model, model.TID, sectorCenter + new Point(i, 0), model.Level, 1);
				}
			}
		}

        return bigMapInfoHelper;
    }

    private void createNodeInfo(IList<BigMapNodeInfo> graphList, BigMapNodeModel newModel, TID difficulty, Point position, int difficultyLvl, int mapCycle, bool home = false)
    {
        Player.PlayerInfo playerInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
        BigMapNodeInfo nodeInfo = new BigMapNodeInfo();
        // Non-home IDs combine the export name and cell, e.g. ExportName_12_7.
        nodeInfo.ID = home ? playerInfo.getPlayerID() : newModel.ExportName + "_" + position.x + "_" + position.y;
        nodeInfo.playerName = home ? playerInfo.getPlayerName() : string.Empty;
        nodeInfo.cell = position;
        nodeInfo.model = newModel;
        graphList.Add(nodeInfo);
    }
}
