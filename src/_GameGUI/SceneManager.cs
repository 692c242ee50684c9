/*
 * Unity singleton that tracks the current scene, starts scene transitions and raises load events.
 * loadScene marks a load as in progress and picks a loader from the scene's TID. Battle map, big
 * map and quest guy loads run through the ScenesTransition component, while the start scene loader
 * runs directly. Loaders report back through the public on...WasLoaded and on...StartLoading
 * callbacks, which fire the matching events; the was-loaded callbacks also clear loadingScene, and
 * the start scene callback chains into its stored follow-up scene. GUI scenes are added with
 * Application.LoadLevelAdditive in a coroutine that waits one frame before calling its completion
 * action, and the is... queries read curScene's open mode or type for other systems such as
 * ResourceManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SceneManager : Singleton<SceneManager>
{
	public delegate void	Loaded ();
	public delegate void	Loading (IScene oldScene, IScene newScene);

	public event Loading OnBattleMapSceneStartLoading;					// cuando se llama al loadBattleMapScene y ya está cargada con el mismo ID
	public event Loading OnMapSceneStartLoading;
	public event Loaded	 OnMapSceneWasLoaded;
	public event Loaded	 OnBattleMapSceneWasLoaded;
	public event Loaded	 OnQuestGuySceneWasLoaded;
	public event Loaded	 OnStartSceneWasLoaded;

	/// <summary>
	/// Set by loadScene and cleared by the was-loaded callbacks; the start-loading callbacks leave
	/// it unchanged.
	/// </summary>
	bool				loadingScene;
	IScene 				curScene;
	/// <summary>
	/// Remembers the last battle map scene so queries can compare its player ID or open mode; reset
	/// clears it.
	/// </summary>
	IScene				battleMapSceneCached;
	bool				startSceneLoaded;
	BigMap				bigMapObject;
	bool				loadingForTheFirstTime;				// when a start of a load level happens
	bool				startingTheGame;			// when the game is starting to be loaded 
	SwapVisibilityHelper battleMapVisibility;
	SwapVisibilityHelper bigMapVisibility;

	ScenesTransition transition;
	public GameObject			villageScene;				//La escena del jugador principal sin importar la escena a la q se cargue.

	//--------------------LOADING METHODS------------------

	void Awake()
	{
		reset();
	}

	/// <summary>
	/// Called from Awake and reusable later; bigmapvisible only sets the big map's initial
	/// visibility, and the transition is fetched again from this GameObject.
	/// </summary>
	public void reset(bool bigmapvisible = true)
	{
		// must set to a default, else it will compare to null scene
		loadingForTheFirstTime	=  true;
		curScene				= new BattleMapScene("1", EScene.Village);
		battleMapVisibility		= new SwapVisibilityHelper(true);
		bigMapVisibility		= new SwapVisibilityHelper(bigmapvisible);
		transition				= GetComponent<ScenesTransition>();
		startingTheGame			= true;

		battleMapSceneCached			= null;
	}

	void Start()
	{
		Application.loadedLevelName.Equals(new StartScene(null).getSceneName());
	}

	/// <summary>
	/// Unity calls this after a level loads; only build index 2 marks the next load as a first load
	/// again.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (level == 2)
		{
			loadingForTheFirstTime							= true;
		}
	}

	public void loadMainPlayerGameState()
	{
		BattleMapLoader			loader			= new BattleMapLoader (this, null);
		// Passes loadingForTheFirstTime so the loader can tell the initial load apart; only
		// onBattleMapSceneWasLoaded clears the flag.
		loader.loadPlayerGameState(loadingForTheFirstTime);
	}

	public void loadVillageGUI(System.Action onFinishLoadVillageGUI)
	{
		StartCoroutine(loadSceneCo("VillageScene", onFinishLoadVillageGUI));
	}

	public void loadAttackGUI()
	{
		// Attack and replay GUIs finish through onBattleMapSceneWasLoaded, so loading them clears
		// the loading, first-time and starting flags.
		StartCoroutine(loadSceneCo("AttackScene", onBattleMapSceneWasLoaded));
	}

	public void loadReplayGUI()
	{
		StartCoroutine(loadSceneCo("ReplayScene", onBattleMapSceneWasLoaded));
	}

	public void loadQuestGuyScene(System.Action onFinish)
	{
		StartCoroutine(loadSceneCo("QuestGuyScene", onFinish));
	}

	public void loadStartScene(System.Action onFinish)
	{
		StartCoroutine(loadSceneCo("StartScene", onFinish));
	}

	public void loadLoadingScene(System.Action onFinish)
	{
		StartCoroutine(loadSceneCo("LoadingScene", onFinish));
	}

	
	/// <summary>
	/// Yields one frame after requesting the additive load so the new scene's objects exist before
	/// onFinish runs; a null onFinish is skipped.
	/// </summary>
	IEnumerator loadSceneCo(String sceneName, System.Action onFinish)
	{
		Application.LoadLevelAdditive(sceneName);
		
		yield return 0;

		if (onFinish != null)
		{
			onFinish();
		}
	}

	/// <summary>
	/// Waits two frames, loads the big map additively, then finds its BigMap component, closes it
	/// and hides it, so the map is loaded but invisible.
	/// </summary>
	IEnumerator loadBigMapCo()
	{
		yield return null;
		yield return null;

		BigMapScene 			scene		= new BigMapScene(curScene);
		Application.LoadLevelAdditive(scene.getSceneName());
		
		yield return 0;

		bigMapObject			= GameObject.Find("BigMapScene").GetComponentInChildren<BigMap>();
		bigMapObject.onClose();
		bigMapVisibility		.setVisible(bigMapObject.transform, false);
	}

	/// <summary>
	/// For any other TID no loader starts, and loadingScene stays true until a callback clears it.
	/// </summary>
	public void loadScene(IScene scene)
	{
		loadingScene							= true;
		switch(scene.getTID())
		{
			case TID.TID_SCENE_BATTLEMAP:
				loadBattleMapScene(scene);
				break;
			case TID.TID_SCENE_BIGMAP:
				loadBigMapScene(scene);
				break; 
			case TID.TID_SCENE_QUEST_GUY:
				loadQuestGuyScene(scene);
				break;
			case TID.TID_SCENE_START:
				loadStartScene(scene);
				break;
		}
	}

	void loadBattleMapScene(IScene scene)
	{
		// The transition receives the outgoing and incoming scenes and the loader to run; curScene
		// is not changed here, and setCurScene is what updates it.
		transition.playTransition(curScene, scene, new BattleMapLoader (this, scene));
	}

	void loadBigMapScene(IScene scene)
	{
		transition.playTransition(curScene, scene, new BigMapLoader (this, scene));
	}

	void loadQuestGuyScene(IScene scene)
	{
		transition.playTransition(curScene, scene, new QuestGuyLoader (this, scene));
	}

	/// <summary>
	/// The start scene wraps the requested scene so onStartSceneWasLoaded can load it afterwards;
	/// this path does not use the transition.
	/// </summary>
	void loadStartScene(IScene sceneToLoadAfter)
	{
		IScene 				startScene		= new StartScene(sceneToLoadAfter);
		StartSceneLoader	loader			= new StartSceneLoader(this, startScene);
		loader.load();
	}

	//---------------Description: ----------------
	/*Una vez que fluye el loader de una escena, se para la secuencia por ser asinchrona, 
	 * por lo que al termina de cargar se manda llamar ".onXSceneWasLoaded". El método manda 
	 * a llamar "OnXSceneWasLoaded", el cual esta asociado a metodos que se quieren hacer en 
	 * cuanto la escena termine de cargarse. La escena queda guardada en scene.

	 */

	public void onMapSceneWasLoaded()				//callback
	{
		loadingScene		= false;
		if (OnMapSceneWasLoaded != null)
		{
			OnMapSceneWasLoaded();
		}
	}

	public void onMapSceneStartLoading(IScene newScene)			//callback
	{
		// Pending GUI messages are cleared before subscribers receive the old and new scene.
		Singleton<BothGUIManager>.Instance.clearAllMsgs();
		if (OnMapSceneStartLoading != null)
		{
			OnMapSceneStartLoading(curScene, newScene);
		}
	}

	public void onBattleMapSceneStartLoading(IScene newScene)		//callback
	{
		Singleton<BothGUIManager>.Instance.clearAllMsgs();
		if (OnBattleMapSceneStartLoading != null)
		{
			OnBattleMapSceneStartLoading(curScene, newScene);
		}
	}
	/// <summary>
	/// Events fire before the flags drop, so subscribers still see isLoadingScene and
	/// isStartingTheGame as true.
	/// </summary>
	public void onBattleMapSceneWasLoaded()				//Callback
	{
		if (OnBattleMapSceneWasLoaded != null)
		{
			OnBattleMapSceneWasLoaded();
		}
		loadingScene										= false;
		loadingForTheFirstTime								= false;
		startingTheGame										= false;

	}

	public void onQuestGuySceneWasLoaded( ) //callback
	{
		if (OnQuestGuySceneWasLoaded != null)
		{
			OnQuestGuySceneWasLoaded();
		}
		loadingScene			= false;
	}

	/// <summary>
	/// curScene must be a StartScene here, or the cast throws. A non-null follow-up scene starts a
	/// new loadScene, which sets loadingScene again right after it was cleared.
	/// </summary>
	public void onStartSceneWasLoaded( ) 
	{
		if (OnStartSceneWasLoaded != null)
		{
			OnStartSceneWasLoaded();
		}
		startSceneLoaded		= true;
		loadingScene			= false;
		StartScene				startScene = (StartScene) curScene;
		IScene					scene = startScene.getSceneToLoadAfter();
		if (scene != null)
		{
			loadScene(scene);
		}
	}

	//------------GETTERS AND SETTERS ----

	public IScene getCurScene()
	{
		return curScene;
	}

	public void setCurScene(IScene newScene)
	{
		curScene			= newScene;
	}

	public void setBattleMapSceneCached(IScene other)
	{
		battleMapSceneCached		= other;
	}

	public bool isBattleMapSceneCached(IScene other)
	{
		// Matches by player ID only; other must not be null.
		return battleMapSceneCached != null && battleMapSceneCached.getPlayerID() == other.getPlayerID();
	}

	public bool isBattleMapSceneCachedOpenMode(EScene openMode)
	{
		return battleMapSceneCached != null && battleMapSceneCached.getOpenMode() == openMode;
	}

	public bool isMainPlayerBattleMapSceneCached()
	{
		return battleMapSceneCached != null && battleMapSceneCached.getOpenMode() == EScene.Village;
	}

	//-----------USERFUL METHODS----------

	public bool isBigMapScene()
	{
		// Type test on curScene; isMapScene gives the same result.
		return (curScene as BigMapScene) != null;
	}

	/// <summary>
	/// The battle map name, player ID and coming-from map ID getters all return the same curScene
	/// player ID.
	/// </summary>
	public string getCurSceneBattleMapName()
	{
		return curScene.getPlayerID();
	}

	public string getCurScenePlayerID()
	{
		return curScene.getPlayerID();
	}

	public string getCommingFromMapID()
	{
		return curScene.getPlayerID();
	}

	public void loadBigMapScene()
	{
		BigMapLoader			loader			= new BigMapLoader(this, null);
		loader.loadBigMapScene();
	}

	public void loadHomeThenBigMapScene()
	{
		// Builds a village scene for the main player's ID and a big map scene that records the
		// current scene, and hands both to one loader.
		BattleMapThenBigMapLoader loader = new BattleMapThenBigMapLoader(this, new BattleMapScene(
			Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), EScene.Village),
			new BigMapScene(curScene));
		loader								.load();
	}

	public bool isVillage()
	{
		return curScene != null && curScene.getOpenMode() == EScene.Village;
	}

	public bool isAttack()
	{
		return curScene != null && curScene.getOpenMode() == EScene.Attack;
	}

	public bool isAttackOrReplay()
	{
		return curScene != null && (curScene.getOpenMode() == EScene.Attack || curScene.getOpenMode() == EScene.Replay);
	}

	public bool isScout()
	{
		return curScene != null && curScene.getOpenMode() == EScene.Scout;
	}

	public bool isReplay()
	{
		return curScene != null && curScene.getOpenMode() == EScene.Replay;
	}

	public bool isQuestGuy()
	{
		return curScene != null && curScene.getTID() == TID.TID_SCENE_QUEST_GUY;
	}

	public bool isMapScene()
	{
		return curScene != null && curScene as BigMapScene != null;
	}

	public bool isLoadingScene()
	{
		return loadingScene;
	}

	public bool isLoadingForTheFirstTime()
	{
		return loadingForTheFirstTime;
	}

	public SwapVisibilityHelper getBattleMapVisibility()
	{
		return battleMapVisibility;
	}

	public SwapVisibilityHelper getBigMapVisibility()
	{
		return bigMapVisibility;
	}

	public BigMap getBigMapObject()
	{
		return bigMapObject;
	}

	public bool isStartingTheGame()
	{
		return startingTheGame;
	}

	public bool setStartingTheGame(bool sGame)
	{
		// Returns the value just assigned.
		return startingTheGame = sGame;
	}

	public ScenesTransition getTransition()
	{
		return transition;
	}

	public void setBigmapOpbject(BigMap bigMap)
	{
		bigMapObject = bigMap;
	}
}
