/*
 * Army camp dialog. Awake caches the capacity label after the base caches the header. show writes
 * the selected entity's localized name and its housing space.
 */
using UnityEngine;
using TMPro;

public class GUIArmyCampDataDialog : GUIBuildingDialog
{
    private TextMeshProUGUI _capacityText;

    protected override void Awake()
    {
        base.Awake();
        _capacityText = transform.Find("Dialog/Content/CapacityText").GetComponent<TextMeshProUGUI>();
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);

        ICommonModel model = _GUIManager.getCurrentEntity().getCommonModel();
        _headerText.text = TextModel.findByNameAndReplaceLbs(model.getNameTID());
        _capacityText.text = model.getHousingSpace().ToString();
    }
}
