/// <summary>
/// Makes the quest-guy scene current before loading it, then reports the load to the scene manager
/// and the transition.
/// </summary>
public class QuestGuyLoader : SceneLoader
{
	public QuestGuyLoader(SceneManager sceneManager, IScene scene)
		: base(sceneManager, scene)
	{
	}

	public override void load()
	{
		sceneManager.setCurScene(scene);
		sceneManager.loadQuestGuyScene(onQuestGuySceneWasLoaded);
	}

	void onQuestGuySceneWasLoaded()
	{
		sceneManager.onQuestGuySceneWasLoaded();
		sceneManager.getTransition().onQuestGuySceneWasLoaded();
	}
}
