/// <summary>
/// What loaders read from a scene: TID, player ID, open mode, scene name.
/// </summary>
public interface IScene
{
	TID getTID();
	string getPlayerID();
	EScene getOpenMode();
	string getSceneName();
}
