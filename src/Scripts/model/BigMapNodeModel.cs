/*
 * Row type for big-map nodes, classified by TID; each instance check forwards to the static check
 * on the row's own TID.
 */
using UnityEngine;

public class BigMapNodeModel : BaseModel<BigMapNodeModel> {

	public string Name;
	public TID TID;
	public string ExportName;
	public string ExportNameBase;
	public bool UsePlayerName;
	public bool ShowName;
	public bool ShowLevel;
	public bool CanCapture;
	public int GoldCaptureH;
	public int FoodCaptureH;

	public bool isPVE() {
		return isPVE(TID);
	}

	public bool isPVP() {
		return isPVP(TID);
	}

	public bool isEnv() {
		return isEnv(TID);
	}

	public bool isQuestGuy() {
		return isQuestGuy(TID);
	}

	// not destroyed nor respawning
	public static bool isPVE(TID tid) {
		int value = (int)tid;
		// This relies on numeric enum order: PVE covers two inclusive ranges, so any TID valued
		// between the bounds counts.
		return (value >= (int)TID.TID_BIG_MAP_NODE_PVE_GOLD_A && value <= (int)TID.TID_BIG_MAP_NODE_PVE_BOSS_A)
			|| (value >= (int)TID.TID_BIG_MAP_NODE_PVE_GOLD_MINE_A && value <= (int)TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_MINE_A);
	}

	public static bool isPVP(TID tid) {
		return tid == TID.TID_BIG_MAP_NODE_PVP;
	}

	public static bool isEnv(TID tid) {
		int value = (int)tid;
		// An inclusive numeric range from ENV_000 to ENV_006.
		return value >= (int)TID.TID_BIG_MAP_NODE_ENV_000 && value <= (int)TID.TID_BIG_MAP_NODE_ENV_006;
	}

	public static bool isQuestGuy(TID tid) {
		return tid == TID.TID_BIG_MAP_NODE_QUEST_GUY_A || tid == TID.TID_BIG_MAP_NODE_QUEST_GUY_B;
	}
}
