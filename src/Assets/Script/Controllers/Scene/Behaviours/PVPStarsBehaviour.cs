/// <summary>
/// Awards PVP stars as buildings are destroyed; the town hall always gives one star. Other
/// buildings, except walls, army camps and defense armies, can give one more once the destroyed
/// percentage passes an integer threshold read from globals. Total stars never change here.
/// </summary>
public class PVPStarsBehaviour
{
    private int MIN_PERCENTAGE_FOR_GETTING_ONE_STAR;
    private int MIN_PERCENTAGE_FOR_GETTING_TWO_STAR;

    private BattleInfo battleInfo;


    public PVPStarsBehaviour(BattleInfo battleInfo)
    {
        MIN_PERCENTAGE_FOR_GETTING_ONE_STAR = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR").NumberValue;
        MIN_PERCENTAGE_FOR_GETTING_TWO_STAR = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR").NumberValue;
        this.battleInfo = battleInfo;
    }

    public int incTotalStars(Building building)
    {
        return 0;
    }

    /// <summary>
    /// Returns 1 when a star was added, otherwise 0.
    /// </summary>
    public int incCurStars(Building building)
    {
        TID buildingTID = building.buildingModel.TID;
        int increment = 0;
        if (buildingTID != TID.TID_BUILDING_WALL && buildingTID != TID.TID_BUILDING_ARMY_CAMP && buildingTID != TID.TID_BUILDING_DEFENSE_ARMY && buildingTID != TID.TID_BUILDING_TOWN_HALL)
        {
            float currentPercentage = battleInfo.getCurPercentageDestroyed();
            int curStars = battleInfo.getCurStars();
            // Both checks use the stars read before any increment, so at most one star is added
            // per call.
            if (curStars == 1 && currentPercentage >= MIN_PERCENTAGE_FOR_GETTING_ONE_STAR)
            {
                battleInfo.incCurStars();
                increment = 1;
            }
            if (curStars == 2 && currentPercentage >= MIN_PERCENTAGE_FOR_GETTING_TWO_STAR)
            {
                battleInfo.incCurStars();
                increment = 1;
            }
        }
        //Shcema expecial para el TId_BUILDING_TOWN_HALL que da una estrellita.
        else if (buildingTID == TID.TID_BUILDING_TOWN_HALL)
        {
            // The town hall adds a star without any percentage check.
            battleInfo.incCurStars();
            increment = 1;
        }
        return increment;
    }
}
