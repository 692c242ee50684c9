/*
 * Looks up the reward row named by a PVE node level and multiplies its Reward by the star count,
 * returning 0 when no such row exists.
 */
using UnityEngine;

public class GoldPerStarPveModel : BaseModel<GoldPerStarPveModel> {
    public string Name;
    public int Reward;

    public GoldPerStarPveModel() {}

    public static int getGold(int nodeLevel, int star) {

        GoldPerStarPveModel goldModel = GoldPerStarPveModel.FindByName(nodeLevel.ToString());
        if(goldModel != null) return goldModel.Reward * star;

        return 0; 
    }
}
