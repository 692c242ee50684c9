/*
 * Name-entry dialog for the tutorial. Accept reads the typed text from a fixed child path, and
 * only when TutorialDirector accepts the name does the dialog hide itself and report the step
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;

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
