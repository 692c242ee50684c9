/// <summary>
/// Interface for objects that receive an HPBar through show().
/// </summary>
public interface HPBarBehaviour
{
	void show(HPBar hpbar);
}
