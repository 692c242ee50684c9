/// <summary>
/// Holds the scene manager and target scene; subclasses perform the switch in load.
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
