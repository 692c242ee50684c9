/// <summary>
/// Common read-only view of an item sold in the shop, covering its identity, model, category,
/// visibility, reward and build time.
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
