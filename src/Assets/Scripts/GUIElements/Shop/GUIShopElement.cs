using UnityEngine;

/// <summary>
/// A row of the shop dialog. Its button calls clickInElement, which hands the row's data to the shop.
/// </summary>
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
