/*
 * General confirmation dialog whose texts, buttons and callbacks come from a
 * GUIConfirmationDialogInfo. show stores the info, fills the header and main text, and hides
 * Cancel for one-button dialogs. When updateText is set, it refreshes the texts every second until
 * hidden. Accept and Cancel both hide the dialog first and then run the matching callback, if one
 * is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIConfirmationDialog : GUIElement
{
    private const float UPDATE_TEXT_SEC = 1f;

    private TextMeshProUGUI _headerText;
    private TextMeshProUGUI _mainText;
    private GameObject _cancelButton;
    private GameObject _amount;
    private TextMeshProUGUI _amountText;

    private GUIConfirmationDialogInfo _info;

    protected override void Awake()
    {
        base.Awake();

        _headerText = transform.Find("Dialog/Header/Text").GetComponent<TextMeshProUGUI>();
        _mainText = transform.Find("Dialog/Content/Text").GetComponent<TextMeshProUGUI>();

        Transform acceptButton = transform.Find("Dialog/Footer/AcceptButton");
        acceptButton.GetComponent<Button>().onClick.AddListener(clickInAccept);
        _amount = acceptButton.Find("Amount").gameObject;
        _amountText = _amount.GetComponentInChildren<TextMeshProUGUI>();

        _cancelButton = transform.Find("Dialog/Footer/CancelButton").gameObject;
        _cancelButton.GetComponent<Button>().onClick.AddListener(clickInCancel);
    }

    public void show(GUIConfirmationDialogInfo info)
    {
        _info = info;
        show(true);

        // Header labels are replaced once here; only the main text and amount are refreshed later.
        _headerText.text = TextModel.findByNameAndReplaceLbs(info.headerText, info.headerParameters.ToArray());
        _cancelButton.SetActive(!info.oneButton);
        updateTexts();

        // Stops any refresh left from an earlier show, so showing the dialog again never stacks
        // two timers.
        CancelInvoke("updateTexts");
        if (info.updateText)
        {
            // The first repeat waits one second because updateTexts has just run.
            InvokeRepeating("updateTexts", UPDATE_TEXT_SEC, UPDATE_TEXT_SEC);
        }
    }

    public override void hide()
    {
        CancelInvoke("updateTexts");
        base.hide();
    }

    private void updateTexts()
    {
        if (_info.updateText && _info.methodUpdateText != null)
        {
            string count = _info.methodUpdateText().ToString();
            // Every "<count>" entry gets the latest value; for example, a method returning 3 gives
            // ("<count>", "3"). The info's own list is changed in place, and entries with other
            // keys stay as they are.
            for (int i = 0; i < _info.mainTextParameters.Count; i++)
            {
                if (_info.mainTextParameters[i].Key == "<count>")
                {
                    _info.mainTextParameters[i] = new KeyValuePair<string, string>("<count>", count);
                }
            }
        }
        _mainText.text = TextModel.findByNameAndReplaceLbs(_info.mainText, _info.mainTextParameters.ToArray());

        // The amount badge on Accept shows only when an amount method is set, and its value is
        // read again on each refresh.
        _amount.SetActive(_info.buttonAmountMethod != null);
        if (_info.buttonAmountMethod != null)
        {
            _amountText.text = _info.buttonAmountMethod().ToString();
        }
    }

    public void clickInAccept()
    {
        // The callback runs after hide, so it can open the dialog again with new info without this
        // click closing it.
        GUIConfirmationDialogInfo info = _info;
        hide();
        if (info.acceptMethod != null)
        {
            info.acceptMethod();
        }
    }

    public void clickInCancel()
    {
        GUIConfirmationDialogInfo info = _info;
        hide();
        if (info.cancelMethod != null)
        {
            info.cancelMethod();
        }
    }
}
