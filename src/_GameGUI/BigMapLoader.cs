/*
 * Switches to the big map: loadBigMapScene builds a scene from the current one when none was given
 * and lets the transition call load, which hides the battle map, shows and opens the big map and
 * reports the load.
 */
using UnityEngine;

public class BigMapLoader : SceneLoader
{
	public BigMapLoader(SceneManager sceneManager, IScene scene)
		: base(sceneManager, scene)
	{
	}

	public void loadBigMapScene()
	{
		if (scene == null)
		{
			scene			= new BigMapScene(sceneManager.getCurScene());
		}
		sceneManager.getTransition().playTransition(sceneManager.getCurScene(), scene, this);
	}

	public override void load()
	{
		BigMap				bigMap			= sceneManager.getBigMapObject();

		sceneManager.onMapSceneStartLoading(scene);
		if (sceneManager.isQuestGuy())
		{
			// Runs before setCurScene, so it unloads the scene being left.
			UnityEngine.SceneManagement.SceneManager.UnloadScene(sceneManager.getCurScene().getSceneName());
		}
		sceneManager.getBattleMapVisibility().setVisible(Singleton<BattleMap>.Instance.transform, false);
		bigMap.transform.GetChild(0).gameObject.SetActive(true);
		sceneManager.getBigMapVisibility().setVisible(bigMap.transform, true);

		sceneManager.setCurScene(scene);
		bigMap.onOpen();

		sceneManager.onMapSceneWasLoaded();
		sceneManager.getTransition().onMapSceneWasLoaded();
	}
}
