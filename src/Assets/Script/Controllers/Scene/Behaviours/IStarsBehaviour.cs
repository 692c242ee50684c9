public interface IStarsBehaviour
{
    // the stars the building adds to those the battle can give
    int incTotalStars(Building building);

    // true when that changed the stars won
    bool incCurStars(float currentPercentage);
}
