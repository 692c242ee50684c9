/*
 * Stores a per-star resource reward for each PVE node level, keyed by the level's decimal text.
 */
using UnityEngine;

public class PVEResourceLootPerStarModel : BaseModel<PVEResourceLootPerStarModel> {
    public string Name;
    public int Reward;

    public PVEResourceLootPerStarModel() {}

    public static int getResourceLootTotal(int nodeLevel, int stars) {
        // The total is the reward times stars; for example, a Reward of 500 and 3 stars gives
        // 1500.
        return (PVEResourceLootPerStarModel.FindByName(nodeLevel.ToString()).Reward * stars);
    }

    public static int getResourceLootPerStar(int nodeLevel) {
        return (PVEResourceLootPerStarModel.FindByName(nodeLevel.ToString()).Reward);
  }
}
