using TMPro;

public class GUIShopBillingElement : GUIShopElement
{
    private TextMeshProUGUI _name;
    private TextMeshProUGUI _amount;

    private bool _initialized = false;

    private void init()
    {
        _name = transform.Find("Name").GetComponent<TextMeshProUGUI>();
        _amount = transform.Find("Amount/Text").GetComponent<TextMeshProUGUI>();

        _initialized = true;
    }

    public override void updateData(IShopElementData data)
    {
        if (!_initialized)
        {
            init();
        }
        base.updateData(data);

        _name.text = TextModel.findByNameAndReplaceLbs(data.getTID());
        _amount.text = data.getReward().ToString();
    }
}
