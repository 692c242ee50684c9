using UnityEngine;

/// <summary>
/// Village tutorial, ending: the old guy says goodbye, then the director ends the tutorial.
/// </summary>
public class TutorialVillageEndingTutorial : TutorialVillageStep
{
	public void startEndTutorial()
	{
		enabled = true;
		startTalk(TutorialEventModel.TID_ENDING_TUTORIAL_1);
	}

	protected override void onTalkFinished()
	{
		enabled = false;
		_tutDir.finishAllTutorial();
	}
}
