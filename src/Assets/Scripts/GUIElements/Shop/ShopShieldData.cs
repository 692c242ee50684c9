/// <summary>
/// A shield of the shop, bought with gems; it lasts getTimeBuilt() seconds.
/// </summary>
public class ShopShieldData : IShopElementData
{
    private ShieldModel _model;

    public ShopShieldData(ShieldModel model)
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
        return ESHOP_TYPE_ELEMNT.SHIELD;
    }

    public string getName()
    {
        return _model.getName();
    }

    public bool needShow()
    {
        // Unlike resource packs, whether the row shows comes only from the model's ShowInShop
        // flag, not from the player's state.
        return _model.ShowInShop;
    }

    public int getReward()
    {
        // Shields grant no resource amount, so this returns zero and getResourceReward returns
        // SIZE, the same pair ShopBuildingData returns.
        return 0;
    }

    public EResource getResourceReward()
    {
        return EResource.SIZE;
    }

    public float getTimeBuilt()
    {
        // The shield's duration goes through the same getter that buildings use for their build
        // time.
        return _model.getDuration();
    }
}
