/*
 * Holds treasure chest rows keyed by TID: export names, the ChestSize text, int probabilities for
 * resource, item and consumable contents with CloseCall variants, and an associated item TID.
 */
using UnityEngine;

public class TreasureChestModel : BaseModel<TreasureChestModel>
{
	// data from the Excel columns (must match excel column name)
	public string    Name;
	public TID       TID;
	public string    ExportName;
	public string    ExportNameBase;
	public string    ExportNameBaseNpc;
	public string    ChestSize;
	public int       ResourceProb;
	public int       ItemProb;
	public int       ConsumableProb;
	public int       CloseCallResourceProb;
	public int       CloseCallItemProb;
	public int       CloseCallConsumableProb;
	public TID       ItemAssociated;
}
