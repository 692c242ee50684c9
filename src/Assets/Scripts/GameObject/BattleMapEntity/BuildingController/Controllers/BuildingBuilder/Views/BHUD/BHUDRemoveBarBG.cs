using UnityEngine;

/// <summary>
/// The background of the time bar over an entity.
/// </summary>
public class BHUDRemoveBarBG : BHUD
{
	public override void init()
	{
		base.init();

		setPositionInMiddleTop();

		show();
	}
}
