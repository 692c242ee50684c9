/*
 * Dialog with a fixed localized header and text that registers itself with the GUI manager when it
 * wakes. Its shop button hides the dialog, hides all shop panels, and opens the shop at the
 * Treasure category.
 */
using UnityEngine;
using TMPro;

public class GUIGemsDialog : GUIElement
{
    private const string SHOP_GEMS_CATEGORY = "Treasure";

    private TextMeshProUGUI _headerText;
    private TextMeshProUGUI _mainText;

    protected override void Awake()
    {
        base.Awake();
        _headerText = transform.Find("Dialog/Header/Text").GetComponent<TextMeshProUGUI>();
        _mainText = transform.Find("Dialog/Content/Text").GetComponent<TextMeshProUGUI>();
        _GUIManager.setGemDialog(this);
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_GEMS_DIALOG_HEADER);
        _mainText.text = TextModel.findByNameAndReplaceLbs(TID.TID_GEMS_DIALOG);
    }

    public void clickInGoToShop()
    {
        hide();
        _GUIManager.getGUIShop().hideAll();
        _GUIManager.showShop(SHOP_GEMS_CATEGORY);
    }
}
