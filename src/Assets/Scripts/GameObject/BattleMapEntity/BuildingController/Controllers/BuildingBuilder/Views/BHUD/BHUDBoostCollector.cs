/*
 * Icon shown while a resource building is boosted. It starts hidden and follows the building's
 * OnBoost event.
 */
using UnityEngine;

public class BHUDBoostCollector : BHUD
{
	public override void init()
	{
		base.init();
		setPositionInMiddleTop();

		hide();
	}

	protected override void registerAllListeners()
	{
		BuildingResource br = (BuildingResource)_bmEntity;
		// Removing before adding keeps a single subscription when registration runs more than
		// once.
		br.OnBoost -= setShow;
		br.OnBoost += setShow;
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		if (_bmEntity != null)
		{
			((BuildingResource)_bmEntity).OnBoost -= setShow;
		}
	}

	public void setShow(bool boosted)
	{
		if (boosted) show();
		else hide();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		unRegisterAllListeners();
	}
}
