/// <summary>
/// Groups up to three optional parts of one effect (audio, particle and image) and drives them
/// together. Play and finish calls forward only to the parts that are set, and a part that finishes
/// reports back through checkIfFinish. Once every present part is finished, checkIfFinish asks the
/// owning EffectManager to remove this effect at once and marks it as being removed.
/// </summary>
public class Effect
{

	public EffectModel _effectModel;
	
	private EffectAudio _audio;
	private EffectParticle _particle;
	private EffectImage _image;
	private EffectManager _effectManager;

	private bool _isFinish;
	private bool _beingRemoved;


	
	public Effect (EffectManager effectManager, EffectModel effectModel)
	{
		_effectModel = effectModel;
		_effectManager = effectManager;
	}


	public void playEffects (float durationAudio = 0, float durationParticle = 0, float durationImage = 0)
	{
		if (_audio != null) {
			playAudio (durationAudio);
		}
		if (_particle != null) {
			playParticle (durationParticle);
		}
		if (_image != null) {
			playImage (durationImage);
		}
	}
	
	public void playAudio (float durationAudio = 0)
	{
		if (_audio != null) {
			_audio.playAudio (durationAudio);
		}
	}
	
	public void playParticle (float durationParticle = 0)
	{
		if (_particle != null) {
			_particle.playParticle (durationParticle);
		}
	}
	
	public void playImage (float durationImage = 0)
	{
		if (_image != null) {
			_image.playImage (durationImage);
		}
	}
	
	public void checkIfFinish ()
	{
		// Starts true, so an effect with no parts counts as finished on its first check.
		bool finish = true;
		if (_audio != null) {
			finish &= _audio.isFinish ();
		}
		if (_image != null) {
			finish &= _image.isFinish ();
		}
		if (_particle != null) {
			finish &= _particle.isFinish ();
		}
		_isFinish = finish;
		if (finish) {
			// removeEffect runs before the flag is set because it returns early for effects
			// already marked as being removed.
			_effectManager.removeEffect (this, 0f);
			_beingRemoved = true;
		}
	}
	
	public void destroy ()
	{
		if (_image != null) {
			_image.destroy ();
		}
		
	}
	
	public void finish (bool checkIfFinish = true)
	{
		// Skipped once finished. With checkIfFinish true, each part may call back into
		// checkIfFinish, so removal can begin during this call.
		if (!_isFinish) {
			if (_audio != null) {
				_audio.finish (checkIfFinish);
			}
			if (_image != null) {
				_image.finish (checkIfFinish);
			}
			if (_particle != null) {
				_particle.finish (checkIfFinish);
			}
		}
	}


	public void setEffectAudio (EffectAudio audio)
	{
		_audio = audio;
	}
	
	public EffectAudio getEffectAudio ()
	{
		return _audio;
	}
	
	public void setEffectParticle (EffectParticle particle)
	{
		_particle = particle;
	}
	
	public EffectParticle getEffectParticle ()
	{
		return _particle;
	}
	
	public void setEffectImage (EffectImage image)
	{
		_image = image;
	}
	
	public EffectImage getEffectImage ()
	{
		return _image;
	}
	
	public EffectModel getModel ()
	{
		return _effectModel;
	}
	
	public bool isFinish ()
	{
		return _isFinish;
	}
	
	public bool hasAudio ()
	{
		return !(_audio == null);
	}

	public bool hasImage ()
	{
		return _image != null;
	}

	public bool hasParticle ()
	{
		return !(_particle == null);
	}

	public bool isBeingRemoved ()
	{
		return _beingRemoved;
	}

	public void setBeingRemoved (bool p)
	{
		_beingRemoved = p;
	}
}
