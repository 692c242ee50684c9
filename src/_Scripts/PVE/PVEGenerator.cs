/*
 * Builds BigMapInfoCtrl objects describing big-map nodes. clearBigMapButHome passes the level 1
 * PVP node model to createNodeInfo with the home flag set, at the centre of the big-map grid. The
 * centre uses integer halves of the column and row counts, so a 15 by 10 grid gives column 7, row
 * 5. generateCellMap computes the same centre point and returns a new BigMapInfoCtrl.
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

        return bigMapInfoHelper;
    }

    private void createNodeInfo(IList<BigMapNodeInfo> graphList, BigMapNodeModel newModel, TID difficulty, Point position, int difficultyLvl, int mapCycle, bool home = false)
    {
    }
}
