/// <summary>
/// Shop entry for a building, with the BUILDING category and a time equal to the model's total
/// upgrade seconds.
/// </summary>
public class ShopBuildingData : ShopModelData
{
    public ShopBuildingData(ICommonModel model) : base(model)
    {
    }

    public override ESHOP_TYPE_ELEMNT getType()
    {
        return ESHOP_TYPE_ELEMNT.BUILDING;
    }

    public override float getTimeBuilt()
    {
        return getCommonModel().getTotalUpgradeInSec();
    }
}
