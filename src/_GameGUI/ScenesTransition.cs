/*
 * Wraps scene switches in a clouds effect: without clouds the loader runs at once; otherwise the
 * clouds close, and a coroutine polls each frame until they are closed, then loads.
 */
using UnityEngine;
using System.Collections;

public class ScenesTransition : MonoBehaviour
{
	public CloudsController		_clouds;

	public void playTransition(IScene fromScene, IScene toScene, SceneLoader loader)
	{
		if (_clouds == null)
		{
			loader.load();
		}
		else
		{
			_clouds.closeClouds();
			StartCoroutine(loadWhenCloudsClosed(loader));
		}
	}

	IEnumerator loadWhenCloudsClosed(SceneLoader loader)
	{
		while (!_clouds.areClosed())
		{
			yield return null;
		}
		loader.load();
	}

	public void onBattleMapSceneWasLoaded()
	{
		openClouds();
	}

	public void onMapSceneWasLoaded()
	{
		openClouds();
	}

	public void onQuestGuySceneWasLoaded()
	{
		openClouds();
	}

	void openClouds()
	{
		// Each loaded callback opens the clouds unless they are already open or opening.
		if (_clouds != null && !_clouds.areOpen() && !_clouds.areOpening())
		{
			_clouds.openClouds();
		}
	}

	public CloudsController getCloudsController()
	{
		return _clouds;
	}
}
