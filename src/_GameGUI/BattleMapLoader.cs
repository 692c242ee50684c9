/*
 * Switches to the battle map: it closes the previous battle map state, unloads the attack or
 * replay Unity scene, hides the big map and shows the battle map. It then loads the scene player's
 * game state in a coroutine and picks the GUI by open mode once that arrives.
 */
using UnityEngine;

public class BattleMapLoader : SceneLoader
{
	public BattleMapLoader(SceneManager sceneManager, IScene scene)
		: base(sceneManager, scene)
	{
	}

	public void loadPlayerGameState(bool first)
	{
		if (first)
		{
			// first reuses the scene already current; otherwise the main player's village is
			// opened.
			scene			= sceneManager.getCurScene();
		}
		else
		{
			scene			= new BattleMapScene(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), EScene.Village);
		}
		sceneManager.loadScene(scene);
	}

	public override void load()
	{
		// Captured before setCurScene, so the unload checks below see the scene being left.
		IScene				prevScene		= sceneManager.getCurScene();

		sceneManager.onBattleMapSceneStartLoading(scene);
		// onGameClose is skipped on the very first load unless the game is being reset.
		if (!sceneManager.isLoadingForTheFirstTime() || SaveSys.resetingTheGame)
		{
			Singleton<BattleMap>.Instance.onGameClose();
		}

		if (prevScene.getOpenMode() == EScene.Attack || prevScene.getOpenMode() == EScene.Scout)
		{
			UnityEngine.SceneManagement.SceneManager.UnloadScene("AttackScene");
		}
		else if (prevScene.getOpenMode() == EScene.Replay)
		{
			UnityEngine.SceneManagement.SceneManager.UnloadScene("ReplayScene");
		}

		if (sceneManager.isBigMapScene())
		{
			BigMap			bigMap			= sceneManager.getBigMapObject();
			bigMap.onClose();
			sceneManager.getBigMapVisibility().setVisible(bigMap.transform, false);
		}
		sceneManager.getBattleMapVisibility().setVisible(Singleton<BattleMap>.Instance.transform, true);

		sceneManager.setCurScene(scene);
		sceneManager.setBattleMapSceneCached(scene);
		Singleton<BattleMap>.Instance.onGameOpen();

		JSONManager			jsonManager		= Singleton<JSONManager>.Instance;
		jsonManager.StartCoroutine(jsonManager.chooseFromAndLoadGameState(scene.getPlayerID(), onGameStateLoaded));
	}

	void onGameStateLoaded(int loaded)
	{
		switch (scene.getOpenMode())
		{
			case EScene.Attack:
			case EScene.Scout:
				sceneManager.loadAttackGUI();
				break;
			case EScene.Replay:
				sceneManager.loadReplayGUI();
				break;
			default:
				sceneManager.onBattleMapSceneWasLoaded();
				break;
		}
		// Opens the transition clouds after the GUI choice.
		sceneManager.getTransition().onBattleMapSceneWasLoaded();
	}
}
