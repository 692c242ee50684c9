/*
 * Info dialog showing a model's localized name and description. A model given through
 * setCommonModel is used for the next show only and then cleared. Without one, show falls back to
 * the selected entity's model.
 */
using UnityEngine;
using TMPro;

public class GUIInfoDataDialog : GUIBuildingDialog
{
    private TextMeshProUGUI _descriptionText;
    private ICommonModel _commonModel;

    protected override void Awake()
    {
        base.Awake();
        _descriptionText = transform.Find("Dialog/Content/DescriptionText").GetComponent<TextMeshProUGUI>();
    }

    public void setCommonModel(ICommonModel commonModel)
    {
        _commonModel = commonModel;
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);

        ICommonModel model = _commonModel;
        if (model == null)
        {
            model = _GUIManager.getCurrentEntity().getCommonModel();
        }
        _commonModel = null;

        _headerText.text = TextModel.findByNameAndReplaceLbs(model.getNameTID());
        _descriptionText.text = model.getDescription();
    }
}
