/*
 * Shows a one-button modal with a title, a body and a button label. Pressing the button hides the
 * panel and then runs the given action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ModalPanel : Singleton<ModalPanel>
{
	public GameObject modalPanelObject;
	public TextMeshProUGUI titleText;
	public TextMeshProUGUI bodyText;
	public Button button;
	public TextMeshProUGUI buttonText;

	public void Choice(string title, string body, string buttonLabel, UnityAction action)
	{
		modalPanelObject.SetActive(true);
		titleText.text = title;
		bodyText.text = body;
		buttonText.text = buttonLabel;

		// Clearing the listeners first stops actions from earlier Choice calls from running again.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(closePanel);
		button.onClick.AddListener(action);
	}

	void closePanel()
	{
		modalPanelObject.SetActive(false);
	}
}
