/*
 * Barrack version of the training hint, tied to POBLATION. It subscribes and unsubscribes the base
 * listener handlers through the barrack's register and unregister events.
 */
using UnityEngine;

public class BHUDBarrackProductionTrain : BHUDProductionTrain
{
	protected override EResource getProducedResource()
	{
		return EResource.POBLATION;
	}

	protected override void listenToBuilding(bool listen)
	{
		Barrack barrack = (Barrack)_bmEntity;
		if (listen)
		{
			barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		}
		else
		{
			barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}
}
