using System.Collections.Generic;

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

    public AmountMethod buttonAmountMethod;

    // the main text's <count> is read again from methodUpdateText every second while the dialog is open
    public bool updateText;
    public AmountMethod methodUpdateText;
}
