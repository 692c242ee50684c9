/// <summary>
/// Battle-map scene description carrying a player ID and open mode; its TID and scene name are
/// fixed.
/// </summary>
public class BattleMapScene : IScene
{
	string				playerID;
	EScene				openMode;

	public BattleMapScene(string playerID, EScene openMode)
	{
		this.playerID		= playerID;
		this.openMode		= openMode;
	}

	public TID getTID()
	{
		return TID.TID_SCENE_BATTLEMAP;
	}

	public string getPlayerID()
	{
		return playerID;
	}

	public EScene getOpenMode()
	{
		return openMode;
	}

	public string getSceneName()
	{
		return "BattleMapScene";
	}
}
