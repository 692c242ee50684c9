/// <summary>
/// Quest-guy scene whose player ID is the quest node ID, opened in Scout mode.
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
