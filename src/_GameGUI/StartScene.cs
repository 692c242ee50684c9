/// <summary>
/// Start scene with an empty player ID and no open mode; it carries the scene that
/// getSceneToLoadAfter returns.
/// </summary>
public class StartScene : IScene
{
	IScene				sceneToLoadAfter;

	public StartScene(IScene sceneToLoadAfter)
	{
		this.sceneToLoadAfter	= sceneToLoadAfter;
	}

	public TID getTID()
	{
		return TID.TID_SCENE_START;
	}

	public string getPlayerID()
	{
		return string.Empty;
	}

	public EScene getOpenMode()
	{
		return EScene.None;
	}

	public string getSceneName()
	{
		return "StartScene";
	}

	public IScene getSceneToLoadAfter()
	{
		return sceneToLoadAfter;
	}
}
