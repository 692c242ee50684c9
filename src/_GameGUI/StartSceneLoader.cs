/// <summary>
/// Makes the start scene current, then loads it with the scene manager's start callback.
/// </summary>
public class StartSceneLoader : SceneLoader
{
	public StartSceneLoader(SceneManager sceneManager, IScene scene)
		: base(sceneManager, scene)
	{
	}

	public override void load()
	{
		sceneManager.setCurScene(scene);
		sceneManager.loadStartScene(sceneManager.onStartSceneWasLoaded);
	}
}
