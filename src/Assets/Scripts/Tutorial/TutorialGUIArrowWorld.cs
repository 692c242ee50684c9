/*
 * Arrow variant whose init adds nothing to the base init.
 */
using UnityEngine;

public class TutorialGUIArrowWorld : TutorialGUIArrow
{
	public override void init()
	{
		base.init();
	}
}
