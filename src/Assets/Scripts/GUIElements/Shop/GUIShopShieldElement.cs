using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShopShieldElement : GUIShopElement
{
    private TextMeshProUGUI _name;
    private Image _image;
    private TextMeshProUGUI _time;
    private TextMeshProUGUI _cost;

    private bool _initialized = false;

    private void init()
    {
        _name = transform.Find("Name").GetComponent<TextMeshProUGUI>();
        _image = transform.Find("Image").GetComponent<Image>();
        _time = transform.Find("Time/Text").GetComponent<TextMeshProUGUI>();
        _cost = transform.Find("Cost/Text").GetComponent<TextMeshProUGUI>();

        _initialized = true;
    }

    public override void updateData(IShopElementData data)
    {
        if (!_initialized)
        {
            init();
        }
        base.updateData(data);

        ICommonModel model = data.getCommonModel();
        _name.text = TextModel.findByNameAndReplaceLbs(model.getNameTID());
        _image.sprite = SpriteCache.Instance.getGUISprite(model.getExportNameBase());
        _time.text = TimeUtils.getTimeString(data.getTimeBuilt(), false, 1);
        _cost.text = model.getCost().ToString();
    }
}
