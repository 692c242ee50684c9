/*
 * Shop entry for a billing product: adds an amount label to the base fields and shows the
 * localized name and the reward.
 */
using TMPro;

public class GUIShopBillingElement : GUIShopElement
{
    private TextMeshProUGUI _amount;

    protected override void init()
    {
        base.init();
        _amount = transform.Find("Amount/Text").GetComponent<TextMeshProUGUI>();
    }

    public override void updateData(IShopElementData data)
    {
        base.updateData(data);

        _name.text = TextModel.findByNameAndReplaceLbs(data.getTID());
        _amount.text = data.getReward().ToString();
    }
}
