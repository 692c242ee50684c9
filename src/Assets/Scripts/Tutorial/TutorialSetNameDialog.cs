using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialog of the tutorial where the player writes his name; the accept button checks it and ends the set name step.
/// </summary>
public class TutorialSetNameDialog : MonoBehaviour
{
	public void show(bool show)
	{
		gameObject.SetActive(show);
	}

	public void clickInAcceptButton()
	{
		TutorialDirector tutDir = Singleton<TutorialDirector>.Instance;
		Text userName = transform.Find("Dialog/Content/InputField/Text").GetComponent<Text>();
		if (tutDir.checkCorrectNameAndContinue(userName.text))
		{
			show(false);
			tutDir.onFinishSetName();
		}
	}
}
