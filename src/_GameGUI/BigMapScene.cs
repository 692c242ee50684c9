/// <summary>
/// Big-map scene that takes its player ID from the previous scene and has no open mode.
/// </summary>
public class BigMapScene : IScene
{
	IScene				prevScene;

	public BigMapScene(IScene prevScene)
	{
		this.prevScene		= prevScene;
	}

	public TID getTID()
	{
		return TID.TID_SCENE_BIGMAP;
	}

	public string getPlayerID()
	{
		return prevScene.getPlayerID();
	}

	public EScene getOpenMode()
	{
		return EScene.None;
	}

	public string getSceneName()
	{
		return "BigMapScene";
	}
}
