/// <summary>
/// Awards PVE stars: one star for each chest building destroyed, and current stars by tier, from
/// the share of the base destroyed. The two threshold fractions are read from globals when the
/// object is built, and a full 1.0 gives three stars.
/// </summary>
public class PVEStarsBehaviour : IStarsBehaviour
{
    private const int MAX_STARS = 3;
    private const float threeStartPercentage = 1f;

    private BattleInfo battleInfo;
    private float oneStarPercentarge;
    private float secondStarPercentarge;

    public PVEStarsBehaviour(BattleInfo battleInfo)
    {
        this.battleInfo = battleInfo;
        this.oneStarPercentarge = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR").FloatValue;
        this.secondStarPercentarge = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR").FloatValue;
    }

    /// <summary>
    /// Returns 1 and increments the total only for unit or building chests, and only while the
    /// recorded total is not above MAX_STARS; otherwise returns 0.
    /// </summary>
    public int incTotalStars(Building building)
    {
        TID buildingTID = building.buildingModel.TID;
        int curTotalStars = battleInfo.getTotalStars();
        if (buildingTID == TID.TID_BUILDING_CHEST_UNITS || buildingTID == TID.TID_BUILDING_CHEST_BUILDINGS)
        {
            if (curTotalStars <= MAX_STARS)
            {
                battleInfo.incTotalStars();
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Works out the tier for the given fraction and raises the stars one at a time up to it, never
    /// lowering them.
    /// </summary>
    public bool incCurStars(float currentPercentage)
    {
        int curStars = battleInfo.getCurStars();
        int newStars = 0;
        if (currentPercentage >= threeStartPercentage)
        {
            newStars = 3;
        }
        else if (currentPercentage >= secondStarPercentarge)
        {
            newStars = 2;
        }
        else if (currentPercentage >= oneStarPercentarge)
        {
            newStars = 1;
        }

        // For example, with 1 star held and the fraction at or above the second threshold but
        // under 1.0, this runs once and stars become 2.
        for (int i = curStars; i < newStars; i++)
        {
            battleInfo.incCurStars();
        }
        // The result compares the computed tier with the stars read before the loop.
        return curStars != newStars; //if stars have changed
    }
}
