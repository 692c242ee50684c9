/// <summary>
/// How a battle gives its stars.
/// </summary>
public interface IStarsBehaviour
{
    /// <summary>
    /// A building came into the battle map: the stars it adds to those the battle can give.
    /// </summary>
    int incTotalStars(Building building);

    /// <summary>
    /// The part of the base destroyed grew to currentPercentage: true when that changed the stars won.
    /// </summary>
    bool incCurStars(float currentPercentage);
}
