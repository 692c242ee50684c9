/*
 * Final tutorial step. It plays the closing talk, then disables itself and asks the director to
 * finish the whole tutorial.
 */
using UnityEngine;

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
