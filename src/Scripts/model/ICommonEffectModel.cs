/// <summary>
/// Lets a model supply its hit effect as a string.
/// </summary>
public interface ICommonEffectModel
{
	string getHitEffect();
}
