/// <summary>
/// Resource pack that fills a percentage of the player's storage, capped at the free room. For
/// example, with a max of 10000, 25 percent and 9000 stored, the amount is 2500, the room is 1000,
/// and the reward is 1000. A full storage gives 0, which hides the entry. The resource name is
/// upper-cased and parsed, with GOLD given as the default.
/// </summary>
public class ShopResourceData : ShopModelData
{
    private ResourceShopModel _model;

    public ShopResourceData(ResourceShopModel model) : base(model)
    {
        _model = model;
    }

    public override ESHOP_TYPE_ELEMNT getType()
    {
        return ESHOP_TYPE_ELEMNT.RESOURCE;
    }

    public override bool needShow()
    {
        return getReward() > 0;
    }

    public override int getReward()
    {
        ResourceManager resourceM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        EResource resource = getResourceReward();
        int maxValue = resourceM.getMaxValue(resource);
        int amount = maxValue * _model.CapacityPercentage / 100;
        int room = maxValue - resourceM.getCurrentValue(resource);
        return amount < room ? amount : room;
    }

    public override EResource getResourceReward()
    {
        return ParseUtils.parseEnum<EResource>(_model.Resource.ToUpper(), EResource.GOLD);
    }

    public override float getTimeBuilt()
    {
        return 0f;
    }
}
