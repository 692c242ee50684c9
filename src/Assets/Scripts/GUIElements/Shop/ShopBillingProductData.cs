/*
 * Adapts a billing pack and its store product to the shop element interface.
 */
using PelriTor.IAP;

public class ShopBillingProductData : IShopElementData
{
    private BillingShopModel _model;
    private vg_IAPManagers.IAPProduct _product;

    public ShopBillingProductData(BillingShopModel model, vg_IAPManagers.IAPProduct product)
    {
        _model = model;
        _product = product;
    }

    public TID getTID()
    {
        return _model.TID;
    }

    public ICommonModel getCommonModel()
    {
        // There is no common model behind a billing pack, so callers that read it get null.
        return null;
    }

    public ESHOP_TYPE_ELEMNT getType()
    {
        return ESHOP_TYPE_ELEMNT.BILLING;
    }

    public string getName()
    {
        return _model.Name;
    }

    public bool needShow()
    {
        // The pack is listed only while a store product is attached to it.
        return _product != null;
    }

    public int getReward()
    {
        return _model.Diamonds;
    }

    public EResource getResourceReward()
    {
        return EResource.GEMS;
    }

    public float getTimeBuilt()
    {
        return 0f;
    }
}
