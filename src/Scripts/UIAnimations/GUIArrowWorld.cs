/*
 * Another GUIArrow subtype; its init just calls the base init.
 */
using UnityEngine;
public class GUIArrowWorld : GUIArrow
{
	public override void init()
	{		
		base.init();
	}
	

}
