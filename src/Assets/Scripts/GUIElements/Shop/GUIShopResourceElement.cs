/*
 * Shows a resource pack: its localized name, icon, the amount granted and the gem price for that
 * amount.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShopResourceElement : GUIShopElement
{
    private Image _image;
    private TextMeshProUGUI _amount;
    private Image _amountIcon;
    private TextMeshProUGUI _cost;

    protected override void init()
    {
        base.init();
        _image = transform.Find("Image").GetComponent<Image>();
        _amount = transform.Find("Amount/Text").GetComponent<TextMeshProUGUI>();
        _amountIcon = transform.Find("Amount/Icon").GetComponent<Image>();
        _cost = transform.Find("Cost/Text").GetComponent<TextMeshProUGUI>();
    }

    public override void updateData(IShopElementData data)
    {
        // This must run first, because the base call creates _name through init and sets _shop,
        // and both are used below.
        base.updateData(data);

        // The cast assumes the bound data wraps a ResourceShopModel. Any other model throws
        // InvalidCastException.
        ResourceShopModel model = (ResourceShopModel)data.getCommonModel();
        int reward = data.getReward();
        _name.text = TextModel.findByNameAndReplaceLbs(model.getNameTID());
        _image.sprite = SpriteCache.Instance.getGUISprite(model.IconExportName);
        _amount.text = reward.ToString();
        _amountIcon.sprite = _shop.getResourceSprite(data.getResourceReward());
        // The price is derived from the same reward shown above, so a pack limited by free storage
        // is priced on the smaller amount.
        _cost.text = GlobalsModel.getGemsForResource(reward).ToString();
    }
}
