// its HUD registers its listeners once the village is loaded and removes them when a map scene starts loading
public class ListenedBuilding : Building
{
    public delegate void ListenersDependencies();

    /// <summary>
    /// Raised when the battle map scene finishes loading while the current scene is the village.
    /// </summary>
    public event ListenersDependencies OnRegisterListenersHandler;
    /// <summary>
    /// Raised whenever a map scene starts loading, whichever scene it is.
    /// </summary>
    public event ListenersDependencies OnUnRegisterListenersHandler;

    public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id)
    {
        bool result = base.init(world, buildingModel, team, cell, level, id);

        // Scene hooks are attached only to buildings initialized in the village; buildings created
        // elsewhere never raise either event.
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        }

        return result;
    }

    private void onBattleMapSceneWasLoaded()
    {
        if (Singleton<SceneManager>.Instance.isVillage() && OnRegisterListenersHandler != null)
        {
            OnRegisterListenersHandler();
        }
    }

    private void onMapSceneStartLoading(IScene oldScene, IScene curScene)
    {
        if (OnUnRegisterListenersHandler != null)
        {
            OnUnRegisterListenersHandler();
        }
    }

    /// <summary>
    /// Detaches both scene hooks so the scene manager stops calling this building. Removing a
    /// handler that was never added is harmless, and the null check skips this when the scene
    /// manager instance is gone.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        }
    }
}
