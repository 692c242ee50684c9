/*
 * Base view for one shop entry. updateData binds an IShopElementData and caches the GUIShop from
 * GUIManager, and subclasses extend init and updateData to fill their own fields.
 */
using UnityEngine;
using TMPro;

public class GUIShopElement : MonoBehaviour
{
    protected IShopElementData _data;
    protected GUIShop _shop;
    protected TextMeshProUGUI _name;

    private bool _initialized = false;

    protected virtual void init()
    {
        _name = transform.Find("Name").GetComponent<TextMeshProUGUI>();
    }

    public virtual void updateData(IShopElementData data)
    {
        // The flag makes init run once per component, even though updateData is called for every
        // rebind.
        if (!_initialized)
        {
            init();
            _initialized = true;
        }
        _data = data;
        // The shop is fetched again on every update. clickInElement needs updateData to have run
        // first, or _shop is null.
        _shop = Singleton<GUIManager>.Instance.getGUIShop();
    }

    public IShopElementData getData()
    {
        return _data;
    }

    public virtual void clickInElement()
    {
        // Hands this view and its bound data back to the shop, which handles the click.
        _shop.clickInShopElement(this, _data, false);
    }
}
