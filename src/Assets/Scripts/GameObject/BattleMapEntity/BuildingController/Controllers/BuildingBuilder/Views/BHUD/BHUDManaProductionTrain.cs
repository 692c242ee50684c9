using UnityEngine;

/// <summary>
/// The "fill mana" signal over an idle spell house: no mana in production while the mana is not full.
/// </summary>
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
