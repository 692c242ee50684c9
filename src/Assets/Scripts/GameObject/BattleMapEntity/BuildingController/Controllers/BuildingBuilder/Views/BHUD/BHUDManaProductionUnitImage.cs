/*
 * Shows the resource icon of a spell house's current resource production.
 */
using UnityEngine;

public class BHUDManaProductionUnitImage : BHUDProductionImage
{
	protected override void listenToBuilding(bool listen)
	{
		SpellHouse spellHouse = (SpellHouse)_bmEntity;
		if (listen)
		{
			spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		}
		else
		{
			spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}

	protected override bool setIcon(Productions.Production production)
	{
		Productions.ResourceProduction resourceProduction = production as Productions.ResourceProduction;
		if (resourceProduction == null)
		{
			// A non-resource production returns false, so the base class hides the image. The
			// sprite is set again on every call, without caching.
			return false;
		}

		_unitImage.sprite = ResourceModel.getResourceIcon(resourceProduction.resourceTID);
		return true;
	}
}
