/// <summary>
/// How an HP bar shows itself (always, or fading out after a while).
/// </summary>
public interface HPBarBehaviour
{
	void show(HPBar hpbar);
}
