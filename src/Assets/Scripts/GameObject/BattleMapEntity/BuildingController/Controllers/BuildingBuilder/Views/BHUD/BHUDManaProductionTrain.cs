/*
 * SpellHouse version of the training hint, tied to MANA and following the spell house's register
 * and unregister events.
 */
using UnityEngine;

public class BHUDManaProductionTrain : BHUDProductionTrain
{
	protected override EResource getProducedResource()
	{
		return EResource.MANA;
	}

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
}
