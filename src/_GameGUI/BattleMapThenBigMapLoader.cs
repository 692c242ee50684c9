/// <summary>
/// Loads the battle map scene, then on its loaded event unsubscribes, so it reacts once, and runs a
/// BigMapLoader for the big-map scene directly.
/// </summary>
public class BattleMapThenBigMapLoader : SceneLoader
{
	IScene				bigMapScene;

	public BattleMapThenBigMapLoader(SceneManager sceneManager, IScene battleMapScene, IScene bigMapScene)
		: base(sceneManager, battleMapScene)
	{
		this.bigMapScene	= bigMapScene;
	}

	public override void load()
	{
		sceneManager.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		sceneManager.loadScene(scene);
	}

	void onBattleMapSceneWasLoaded()
	{
		sceneManager.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		new BigMapLoader(sceneManager, bigMapScene).load();
	}
}
