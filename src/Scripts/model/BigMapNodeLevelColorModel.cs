/*
 * Holds colour bands from the CSV, each an inclusive range of level difference with an RGBA
 * colour. getLevelBadgeColor checks the four badge TIDs in array order and returns the first band
 * whose range contains the difference. If no band matches, or the rows are missing, it returns
 * white.
 */
using UnityEngine;

public class BigMapNodeLevelColorModel : BaseModel<BigMapNodeLevelColorModel> {

	private static readonly TID[] LEVEL_BADGE_COLORS = {
		TID.TID_LEVEL_BADGE_COLOR_1,
		TID.TID_LEVEL_BADGE_COLOR_2,
		TID.TID_LEVEL_BADGE_COLOR_3,
		TID.TID_LEVEL_BADGE_COLOR_4
	};

	public string Name;
	public TID TID;
	public int MinLevelDiff;
	public int MaxLevelDiff;
	public float Red;
	public float Green;
	public float Blue;
	public float Alpha;

	public Color getColor() {
		return new Color(Red, Green, Blue, Alpha);
	}

	public static Color getLevelBadgeColor(int levelDiff) {
		for (int i = 0; i < LEVEL_BADGE_COLORS.Length; i++) {
			BigMapNodeLevelColorModel model = getByTID(LEVEL_BADGE_COLORS[i], 1);
			// When ranges overlap, the earlier badge TID in the array wins.
			if (model != null && levelDiff >= model.MinLevelDiff && levelDiff <= model.MaxLevelDiff) {
				return model.getColor();
			}
		}
		return Color.white;
	}
}
