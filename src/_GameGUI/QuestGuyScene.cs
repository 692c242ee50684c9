/// <summary>
/// The quest guy, met by a scout of his big-map node: he offers the quests of the player's round.
/// </summary>
public class QuestGuyScene : IScene
{
	string				questGuyNodeID;

	public QuestGuyScene(string questGuyNodeID)
	{
		this.questGuyNodeID	= questGuyNodeID;
	}

	public TID getTID()
	{
		return TID.TID_SCENE_QUEST_GUY;
	}

	public string getPlayerID()
	{
		return questGuyNodeID;
	}

	public EScene getOpenMode()
	{
		return EScene.Scout;
	}

	public string getSceneName()
	{
		return "QuestGuyScene";
	}
}
