/*
 * Shows a shield offer with its localized name, image, duration text and the model's own cost.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShopShieldElement : GUIShopElement
{
    private Image _image;
    private TextMeshProUGUI _time;
    private TextMeshProUGUI _cost;

    protected override void init()
    {
        base.init();
        _image = transform.Find("Image").GetComponent<Image>();
        _time = transform.Find("Time/Text").GetComponent<TextMeshProUGUI>();
        _cost = transform.Find("Cost/Text").GetComponent<TextMeshProUGUI>();
    }

    public override void updateData(IShopElementData data)
    {
        // The base call must come first, since it initializes _name and binds the data.
        base.updateData(data);

        ICommonModel model = data.getCommonModel();
        _name.text = TextModel.findByNameAndReplaceLbs(model.getNameTID());
        _image.sprite = SpriteCache.Instance.getGUISprite(model.getExportNameBase());
        // For shield data, getTimeBuilt returns the shield's duration, so the duration is what
        // gets formatted here.
        _time.text = TimeUtils.getTimeString(data.getTimeBuilt(), false, 1);
        _cost.text = model.getCost().ToString();
    }
}
