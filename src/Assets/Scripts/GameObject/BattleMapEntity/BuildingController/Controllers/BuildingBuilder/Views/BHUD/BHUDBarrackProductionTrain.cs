using UnityEngine;

/// <summary>
/// The "train" signal over an idle barrack: nothing in training while the army camps have room.
/// </summary>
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
