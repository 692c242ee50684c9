/*
 * Holds a big-map sector's TID, generation seeds and noise frequencies; isClosed is true when the
 * TID's integer value falls in the closed-sector range, both ends included.
 */
using UnityEngine;

public class BigMapSectorModel : BaseModel<BigMapSectorModel> {

	public string Name;
	public TID TID;
	public int EnvTypeGenSeed;
	public int EnvCellGenSeed;
	public float PerlingNoiseFreq;
	public float EdgePerlingNoiseFreq;

	// all rocks: locked or already completed
	public bool isClosed() {
		int value = (int)TID;
		return value >= (int)TID.TID_CLOSED_SECTOR_01 && value <= (int)TID.TID_CLOSED_SECTOR_10;
	}
}
