using System.Collections.Generic;

/// <summary>
/// What the confirmation dialog asks: its texts (text names with their tag values), one button or accept and cancel,
/// what each button does, and the amount shown on the accept button.
/// </summary>
public class GUIConfirmationDialogInfo
{
    public delegate void ButtonMethod();
    public delegate int AmountMethod();

    public TID headerText;
    public List<KeyValuePair<string, string>> headerParameters = new List<KeyValuePair<string, string>>();
    public TID mainText;
    public List<KeyValuePair<string, string>> mainTextParameters = new List<KeyValuePair<string, string>>();

    public bool oneButton;
    public ButtonMethod acceptMethod;
    public ButtonMethod cancelMethod;

    /// <summary>
    /// The amount written on the accept button (gems to pay); none when null.
    /// </summary>
    public AmountMethod buttonAmountMethod;

    /// <summary>
    /// While the dialog is open, the main text's &lt;count&gt; is read again from methodUpdateText every second.
    /// </summary>
    public bool updateText;
    public AmountMethod methodUpdateText;
}
