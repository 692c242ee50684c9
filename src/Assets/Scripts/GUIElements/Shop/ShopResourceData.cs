/// <summary>
/// A resource pack of the shop: CapacityPercentage of the player's storage capacity of its resource, no more than
/// the storages still hold.
/// </summary>
public class ShopResourceData : IShopElementData
{
    private ResourceShopModel _model;

    public ShopResourceData(ResourceShopModel model)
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
        return ESHOP_TYPE_ELEMNT.RESOURCE;
    }

    public string getName()
    {
        return _model.getName();
    }

    public bool needShow()
    {
        // The row is hidden once the storages are full, because getReward then gives zero or less.
        return getReward() > 0;
    }

    public int getReward()
    {
        ResourceManager resourceM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        EResource resource = getResourceReward();
        int maxValue = resourceM.getMaxValue(resource);
        // Integer math truncates here: a max of 10000 with CapacityPercentage 10 gives an amount
        // of 1000.
        int amount = maxValue * _model.CapacityPercentage / 100;
        int room = maxValue - resourceM.getCurrentValue(resource);
        // The pack is capped at the room left: with 9500 of 10000 stored, room is 500, so 500 is
        // returned instead of 1000.
        return amount < room ? amount : room;
    }

    public EResource getResourceReward()
    {
        // The model's Resource text is upper-cased to match the enum names, with GOLD passed as
        // the default.
        return ParseUtils.parseEnum<EResource>(_model.Resource.ToUpper(), EResource.GOLD);
    }

    public float getTimeBuilt()
    {
        return 0f;
    }
}
