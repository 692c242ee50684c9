/*
 * Upgrade dialog for the selected entity. show fills the header with its localized name and next
 * level, the time line with the total upgrade seconds for that level, and the button with the
 * upgrade cost. The upgrade click hides the dialog, then asks GUIManager to upgrade.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class GUIUpgradeDataDialog : GUIBuildingDialog
{
    private TextMeshProUGUI _timeText;
    private TextMeshProUGUI _costText;

    protected override void Awake()
    {
        base.Awake();
        _timeText = transform.Find("Dialog/Content/TimeText").GetComponent<TextMeshProUGUI>();
        _costText = transform.Find("Dialog/Footer/UpgradeButton/Text").GetComponent<TextMeshProUGUI>();
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);

        ICommonModel model = _GUIManager.getCurrentEntity().getCommonModel();
        // Values describe the level after the current one, so a level 3 building shows level 4 and
        // its upgrade time.
        int nextLevel = model.getLevel() + 1;

        _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_DIALOG_HEADER,
            new KeyValuePair<string, string>("<name>", TextModel.findByNameAndReplaceLbs(model.getNameTID())),
            new KeyValuePair<string, string>("<level>", nextLevel.ToString()));
        _timeText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_TIME,
            new KeyValuePair<string, string>("<time>", TimeUtils.getTimeString(model.getTotalUpgradeInSec(nextLevel))));
        _costText.text = model.getUpgradeCost().ToString();
    }

    public void clickInUpgrade()
    {
        hide();
        _GUIManager.upgradeBuilding(true);
    }
}
