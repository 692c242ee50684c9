/// <summary>
/// The data behind a row of the shop: a building or trap to place, a resource pack or a shield bought with gems,
/// or a gems pack of the store.
/// </summary>
public interface IShopElementData
{
    TID getTID();
    ICommonModel getCommonModel();
    ESHOP_TYPE_ELEMNT getType();
    string getName();
    bool needShow();
    int getReward();
    EResource getResourceReward();
    float getTimeBuilt();
}
