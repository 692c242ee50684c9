/*
 * Describes a chest type: the item category and item level range it draws from, and per-rarity
 * probabilities split into chosen, close-call and other groups. MAX_CHEST_TYPES stays 0 until
 * OnLoadComplete sets it to the number of first-level rows. The two TID mappings convert between
 * chest TIDs and their cart TIDs in both directions.
 */
using UnityEngine;

public class ChestModel : BaseModel<ChestModel> {
	public static int MAX_CHEST_TYPES;
	
	public string Name;
	public TID TID;
	public string InCardImage;
	public string ItemCategory;
	public int MinItemLevel;
	public int MaxItemLevel;
	public int ChoosenNormalItemProbability;
	public int ChoosenRareItemProbability;
	public int ChoosenEpicItemProbability;
	public int ChoosenLegendaryItemProbability;
	public int CloseCallNormalItemProbability;
	public int CloseCallRareItemProbability;
	public int CloseCallEpicItemProbability;
	public int CloseCallLegendaryItemProbability;
	public TID ItemAssociated;
	public int OthersNormalItemProbability;
	public int OthersRareItemProbability;
	public int OthersEpicItemProbability;
	public int OthersLegendaryItemProbability;

	public ChestModel() {
		
	}
	
	public static void OnLoadComplete () {
		MAX_CHEST_TYPES = getAllExcelRowsFirstLevel().Count;
	}

	public static TID chestBuildingToChestTID ( TID tid ) {
		// Any TID other than the two cart TIDs throws a UnityException.
		switch (tid) {
		case TID.TID_CHEST_UNITS_KART:
			return TID.TID_CHEST_UNITS;
		case TID.TID_CHEST_BUILDING_KART:
			return TID.TID_CHEST_BUILDINGS;
		default:
			throw new UnityException("No chest found for this chest building");
		}	
	}

	public TID chestTIDtoChestTIDCart () {
		switch (this.TID) {
		case TID.TID_CHEST_UNITS:
			return TID.TID_CHEST_UNITS_KART;
		case TID.TID_CHEST_BUILDINGS:
			return TID.TID_CHEST_BUILDING_KART;
		default:
			throw new UnityException("No cart found for this chest");
		}	
	}
}
