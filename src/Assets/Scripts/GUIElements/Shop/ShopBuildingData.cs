/// <summary>
/// A building or a trap of the shop, placed in the village when bought.
/// </summary>
public class ShopBuildingData : IShopElementData
{
    private ICommonModel _model;

    public ShopBuildingData(ICommonModel model)
    {
        _model = model;
    }

    public TID getTID()
    {
        return _model.getTID();
    }

    public ICommonModel getCommonModel()
    {
        return _model;
    }

    public ESHOP_TYPE_ELEMNT getType()
    {
        return ESHOP_TYPE_ELEMNT.BUILDING;
    }

    public string getName()
    {
        return _model.getName();
    }

    public bool needShow()
    {
        return true;
    }

    public int getReward()
    {
        return 0;
    }

    public EResource getResourceReward()
    {
        return EResource.SIZE;
    }

    public float getTimeBuilt()
    {
        return _model.getTotalUpgradeInSec();
    }
}
