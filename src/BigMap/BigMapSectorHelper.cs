/*
 * Fills a caller-supplied node-info array with environment nodes for one sector, taking its random
 * streams from the sector model's seeds. A closed sector gets a random environment model in every
 * slot. An open sector keeps only the cells whose Perlin-noise height rounds to 1, and some
 * sectors also get a quest node at a fixed offset. Construct the helper, call
 * generateDeterministicEnv, then read getFillIndx and getOpenSecEnvIndxTaken. The height list and
 * the last sector model are static, so they are shared across instances and reused when the same
 * sector model is generated again.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class BigMapSectorHelper
{
	const int EDGE_OFFSET = 3;
	static BigMapNodeModel[] envModels;
	static BigMapSectorModel lastSectorModel;

	BigMapNodeInfo[] infos;
	System.Random randEnvType;
	System.Random randEnvCell;
	BigMapSectorModel sectorM;
	Point cellL1;
	Point lowerLeft;
	IDictionary<Point, int> openSecEnvIndx;

	bool envModelsInitialized;

	public BigMapSectorHelper(int cellID, BigMapNodeInfo[] nodeInfos, BigMapSectorModel sectorModel)
	{
		infos = nodeInfos;
		sectorM = sectorModel;
		randEnvType = new System.Random(sectorModel.EnvTypeGenSeed);
		randEnvCell = new System.Random(sectorModel.EnvCellGenSeed);
		openSecEnvIndx = new Dictionary<Point, int>();

		cellL1 = cellID.indxToCell(Constants.BIG_MAP_SECTOR_GRID_SPACE);//cellId Level0 Map
		// Sector coordinates are shifted by one and scaled by 15 cells per side, so sector (2,3)
		// has its lower-left corner at map cell (15,30).
		lowerLeft = new Point((cellL1.x-1)*15, (cellL1.y-1)*15);

		// envModelsInitialized is an instance field, so every new helper rebuilds the shared
		// static envModels array.
		if(!envModelsInitialized)
			initEnvModels();
	}

	void initEnvModels()
	{
		var firstEnvInsideTID = (int)TID.TID_BIG_MAP_NODE_ENV_000;
		var lastEnvInsideTID = (int)TID.TID_BIG_MAP_NODE_ENV_006;
		// The length is the TID difference, so the cache covers ENV_000 up to but not including
		// ENV_006.
		var len = lastEnvInsideTID - firstEnvInsideTID;
		envModels = new BigMapNodeModel[len];
		for (int i = 0; i < envModels.Length; i++)
		{
			envModels[i] = BaseModel<BigMapNodeModel>.getByTID((TID)(firstEnvInsideTID + i), 1);
		}
		envModelsInitialized = true;
	}

	/// <summary>
	/// Holds the flattened index row*15+col of each kept cell, in row-major order.
	/// </summary>
	static IList<int> heightField = new List<int>(15*15);

	void generateHeights()
	{
		heightField.Clear();
		// With EDGE_OFFSET 3 on a 15-wide sector, rows and columns 0-2 and 12-14 use the edge
		// frequency.
		int edgeRowTop = 15 - EDGE_OFFSET;
		int edgeColTop = 15 - EDGE_OFFSET;

		float freq = 0;
		for (int row = 0; row < 15; row++)
		{
			for (int col = 0; col < 15; col++)
			{
				if(col < EDGE_OFFSET
				   || col >= edgeColTop
				   || row < EDGE_OFFSET
				   || row >= edgeRowTop)
				   freq = sectorM.EdgePerlingNoiseFreq;
				else
					freq = sectorM.PerlingNoiseFreq;

				// Two draws per cell, in row-major order, so the layout depends on this loop
				// order. Example: col 2 plus a draw of 100 gives 102 % 15 = 12, and 12/15*300 =
				// 240.
				float x = ((col + randEnvCell.Next()) % 15 /15f)*300f;
				float y = ((row + randEnvCell.Next()) % 15 /15f)*300f;
				float height = Mathf.PerlinNoise(x, y);
				// A cell is kept when height*freq rounds to 1. With freq 2, a height of 0.6 gives
				// 1.2 and is kept, but 0.8 gives 1.6, which rounds to 2 and is dropped.
				if(Mathf.RoundToInt(height*freq) == 1)
				{
					heightField.Add(row*15+col);
				}
			}
		}
	}

	public void generateDeterministicEnv()
	{
		if(sectorM.isClosed())
		{
			generateEnvForClosedSector();
		}
		else
		{
			// The comparison is by reference. If the same model object was generated last, the
			// static height list is reused as it is.
			if(lastSectorModel != sectorM)
			{
				lastSectorModel = sectorM;
				generateHeights();
			}
			generateEnvForOpenSector();

			generateQuestGuy();
		}
	}

	void generateEnvForClosedSector()
	{
		Point col_row = new Point();
		var firstEnvInsideTID = (int)TID.TID_BIG_MAP_NODE_ENV_000;
		var lastEnvInsideTID = (int)TID.TID_BIG_MAP_NODE_ENV_006;
		var len = lastEnvInsideTID - firstEnvInsideTID;
		for (int i = 0; i < infos.Length; i++)
		{
			// Next(len) gives 0..len-1, a valid index into the cached envModels.
			var envTIDi = randEnvType.Next(len);
			infos[i] = new BigMapNodeInfo();
			// Slot i is column i%15, row i/15, so slot 17 is cell (2,1) from the lower-left
			// corner.
			col_row.set(i%15, i/15);
			
			infos[i].ID = AdminID.getNextValidID().ToString();
			infos[i].model = envModels[envTIDi];
			infos[i].playerName = string.Empty;
			infos[i].area = string.Empty;
			infos[i].cell = lowerLeft + col_row;
		}
	}

	void generateEnvForOpenSector()
	{
		Point col_row = new Point();
		for (int i = 0; i < heightField.Count; i++)
		{
			var indxEnv = heightField[i];
			
			col_row.set(indxEnv%15, indxEnv/15);
			// Next(min, max) excludes max, so the TID range matches the closed case, but the model
			// is looked up for each cell rather than taken from the cache.
			var envTIDi = (TID)randEnvType.Next((int)TID.TID_BIG_MAP_NODE_ENV_000, (int)TID.TID_BIG_MAP_NODE_ENV_006);
			// Slots fill densely from 0, one for each kept height cell.
			infos[i] = new BigMapNodeInfo();
			
			infos[i].ID = AdminID.getNextValidID().ToString();
			infos[i].model = BaseModel<BigMapNodeModel>.getByTID(envTIDi, 1);
			infos[i].playerName = string.Empty;
			infos[i].area = string.Empty;
			infos[i].cell = lowerLeft + col_row;
			// Maps each placed cell to its slot, so the quest step can find an existing node at
			// its cell.
			openSecEnvIndx.Add(infos[i].cell, i);
		}
	}

	void generateQuestGuy()//Because locked map or completed are closedSectors
	{
		// Only sectors whose two coordinates are both nonzero multiples of 3 get a quest node:
		// (3,6) does, (3,4) does not.
		if(cellL1.x == 0 || cellL1.y == 0 || (cellL1.x % 3) != 0 ||  (cellL1.y % 3) != 0 )
			return;
		var posP = lowerLeft + new Point(9, 7);//lowerLeft = 0,0 in L1;
		int resI = 0;
		var indxEnv = openSecEnvIndx.TryGetValue(posP, out resI);
		
		BigMapNodeInfo info =null;
		// If an environment node already sits on the quest cell, its slot is reused. Otherwise the
		// quest node takes the next free slot, equal to the number of cells placed so far.
		if(indxEnv)
		{
			info = infos[resI];
		}
		else
		{
			var fillIndx = openSecEnvIndx.Count;
			info = new BigMapNodeInfo();
			infos[fillIndx] = info;
			openSecEnvIndx.Add(posP, fillIndx);
		}
		
		info.ID = AdminID.getNextValidID().ToString();
		info.model = BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_QUEST_GUY_A, 1);
		info.playerName = string.Empty;
		info.area = string.Empty;
		info.cell = posP;
	}

	public IDictionary<Point, int> getOpenSecEnvIndxTaken()
	{
		return openSecEnvIndx;
	}

	/// <summary>
	/// Reports the size of the shared height list, which is how many slots the open-sector pass
	/// filled.
	/// </summary>
	public int getFillIndx()
	{
		return heightField.Count;
	}

}
