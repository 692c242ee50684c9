/*
 * Arrow variant whose init only runs the base arrow init.
 */
using UnityEngine;

public class TutorialGUIArrowScreen : TutorialGUIArrow
{
	public override void init()
	{
		base.init();
	}
}
