public partial class EffectParticle
{
	private Effect _effect;


	
	public EffectParticle (Effect effect)
	{
		_effect = effect;
	}

	public void playParticle (float time = 0)
	{
		
	}

	/// <summary>
	/// Always reports finished, so a particle part never holds back Effect.checkIfFinish.
	/// </summary>
	public bool isFinish ()
	{
		return true;
	}

	public void finish (bool checkIfFinish = true)
	{
		if (checkIfFinish) {
			_effect.checkIfFinish ();
		}
	}
}
