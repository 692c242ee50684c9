/// <summary>
/// A model with effects, by effect name (EffectModel).
/// </summary>
public interface ICommonEffectModel
{
	string getHitEffect();
}
