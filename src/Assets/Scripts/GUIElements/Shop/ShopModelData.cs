/// <summary>
/// Base adapter that exposes an ICommonModel as a shop entry. It is always shown and gives no
/// reward by default, with EResource.SIZE as its reward resource. Subclasses set the category and
/// the time.
/// </summary>
public abstract class ShopModelData : IShopElementData
{
    private ICommonModel _model;

    protected ShopModelData(ICommonModel model)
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

    public abstract ESHOP_TYPE_ELEMNT getType();

    public string getName()
    {
        return _model.getName();
    }

    public virtual bool needShow()
    {
        return true;
    }

    public virtual int getReward()
    {
        return 0;
    }

    public virtual EResource getResourceReward()
    {
        return EResource.SIZE;
    }

    public abstract float getTimeBuilt();
}
