/// <summary>
/// Shield entry, shown only when its model's ShowInShop is set, with the shield duration as its
/// time.
/// </summary>
public class ShopShieldData : ShopModelData
{
    private ShieldModel _model;

    public ShopShieldData(ShieldModel model) : base(model)
    {
        _model = model;
    }

    public override ESHOP_TYPE_ELEMNT getType()
    {
        return ESHOP_TYPE_ELEMNT.SHIELD;
    }

    public override bool needShow()
    {
        return _model.ShowInShop;
    }

    public override float getTimeBuilt()
    {
        return _model.getDuration();
    }
}
