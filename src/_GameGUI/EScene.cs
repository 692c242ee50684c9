/// <summary>
/// How a scene was opened; loaders pick scenes and GUIs by it.
/// </summary>
public enum EScene
{
	None,
	Village,
	Attack,
	Scout,
	Replay
}
