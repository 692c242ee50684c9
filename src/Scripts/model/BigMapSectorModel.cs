using UnityEngine;

public class BigMapSectorModel : BaseModel<BigMapSectorModel> {

	public string Name;
	public TID TID;
	public int EnvTypeGenSeed;
	public int EnvCellGenSeed;
	public float PerlingNoiseFreq;
	public float EdgePerlingNoiseFreq;

	/// <summary>
	/// a closed sector is all rocks: locked or already completed
	/// </summary>
	public bool isClosed() {
		int value = (int)TID;
		return value >= (int)TID.TID_CLOSED_SECTOR_01 && value <= (int)TID.TID_CLOSED_SECTOR_10;
	}
}
