/// <summary>
/// Changes the current scene of the SceneManager to the given one; ScenesTransition calls load() once the screen is covered.
/// </summary>
public abstract class SceneLoader
{
	protected SceneManager		sceneManager;
	protected IScene			scene;

	public SceneLoader(SceneManager sceneManager, IScene scene)
	{
		this.sceneManager	= sceneManager;
		this.scene			= scene;
	}

	public abstract void load();
}
