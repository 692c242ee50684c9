using UnityEngine;

public class GUIShopElement : MonoBehaviour
{
    protected IShopElementData _data;
    protected GUIShop _shop;

    public virtual void updateData(IShopElementData data)
    {
        _data = data;
        _shop = Singleton<GUIManager>.Instance.getGUIShop();
    }

    public IShopElementData getData()
    {
        return _data;
    }

    public virtual void clickInElement()
    {
        _shop.clickInShopElement(this, _data, false);
    }
}
