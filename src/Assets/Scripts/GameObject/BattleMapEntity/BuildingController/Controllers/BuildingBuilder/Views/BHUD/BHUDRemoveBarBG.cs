/*
 * Initializes the HUD, places it at the middle top and shows it.
 */
using UnityEngine;

public class BHUDRemoveBarBG : BHUD
{
	public override void init()
	{
		base.init();

		setPositionInMiddleTop();

		show();
	}
}
