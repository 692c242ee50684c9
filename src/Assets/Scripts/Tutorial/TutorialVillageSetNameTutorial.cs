/*
 * Tutorial step that waits for the village, plays the name-choosing talk and then opens the
 * set-name dialog. The dialog itself reports completion.
 */
using UnityEngine;

public class TutorialVillageSetNameTutorial : TutorialVillageStep
{
	public void startSetName()
	{
		if (waitForVillage(startSetName))
		{
			return;
		}

		enabled = true;
		startTalk(TutorialEventModel.VILLAGE_OLD_GUY_5_CHOSE_A_NAME);
	}

	protected override void onTalkFinished()
	{
		_tutDir.getTutorialSetNameDialog().show(true);
	}
}
