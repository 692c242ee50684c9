/*
 * Plays the sound of one effect through AudioPlayer objects and tracks when it ends. playAudio
 * builds an EffectAudioData holding a main sound and, when the model names a low-end sound, a
 * second one, then hands itself to the AudioManager. finish, reached directly or through
 * checkIfFinish, frees the players' objects to the audio-source pool and can report to the owning
 * Effect.
 */
using UnityEngine;

public class EffectAudio
{
	private Effect _effect;
	private EffectModel _effectModel;
	private EffectAudioData _effectAudioData;
	private float _finishGameTime;
	private bool _finish;
	private bool _sucessful;


	
	public EffectAudio (Effect effect)
	{
		_effect = effect;
		_effectModel = _effect.getModel ();
	}
	
	public void playAudio (float time = 0)
	{
		// When the manager refuses the sound, the part is marked finished and unsuccessful and no
		// audio data is built.
		if (Singleton<AudioManager>.Instance.canPlaySound (getModel ())) {
			_finish = false;
			EffectAudioData effAud = new EffectAudioData ();
			AudioPlayer aPlayer = Singleton<AudioManager>.Instance.getAudioPlayer ();
			effAud.mainAudio = createMainAudio (getModel ());
			effAud.mainSoundPlayer = aPlayer;
			if (! string.IsNullOrEmpty (getModel ().LowEndSound)) {
				aPlayer = Singleton<AudioManager>.Instance.getAudioPlayer ();
				effAud.lowAudio = createLowAudio (getModel ());
				effAud.lowSoundPlayer = aPlayer;
			}
			_effectAudioData = effAud;
			Singleton<AudioManager>.Instance.playSound (this, time);
			_sucessful = true;
		} else {
			_sucessful = false;
			_finish = true;
		}
		// A positive time sets a real-time deadline: at 10 s with time 3, the deadline is 13 s.
		// Zero or less means no deadline.
		if (time > 0) {
			_finishGameTime = Time.realtimeSinceStartup + time;
		} else {
			_finishGameTime = float.MaxValue;
		}
	}
	
	private Audio createMainAudio (EffectModel effectData)
	{
		// Model volume and pitch are percentages divided by 100, so Volume 80 gives 0.8. The
		// low-end volume is used once the summed volume reaches the maximum, and pitch is picked
		// between Pitch and LowEndPitch with even odds.
		return new Audio (effectData.Sound, (Singleton<AudioManager>.Instance.getSumVolume () < Singleton<AudioManager>.Instance.getMaxVolume () ? effectData.Volume / 100f : effectData.LowEndVolume / 100f), (Random.value > .5f) ? effectData.Pitch / 100f : effectData.LowEndPitch / 100f, effectData.Looping);
	}
	
	private Audio createLowAudio (EffectModel effectData)
	{
		return new Audio (effectData.LowEndSound, effectData.LowEndVolume / 100f, effectData.LowEndPitch / 100f, effectData.Looping);
	}
	
	public void finish (bool checkIfFinish = true)
	{
		if (_finish) {
			return;
		}
		try {
			if (getData ().mainSoundPlayer != null) {
				PoolSystem.audioSourcePrefabPool.free (getData ().mainSoundPlayer.gameObject);
			}
			if (getData().lowSoundPlayer != null) {
				PoolSystem.audioSourcePrefabPool.free (getData ().lowSoundPlayer.gameObject);
			}
		} catch (System.Exception e) {
			Debug.LogError ("Sam, fix this when game reloads." + e.ToString ());
		}
		_finish = true;
		if (checkIfFinish) {
			_effect.checkIfFinish ();
		}
	}

	public bool checkIfFinish ()
	{
		bool returnValue;
		// Finished when every player reports done or the deadline has passed.
		if (getData ().isFinish () || _finishGameTime < Time.realtimeSinceStartup) {
			finish (true);
			returnValue = true;
		} else {
			returnValue = false;
		}
		return returnValue;
	}

	public bool isFinish ()
	{
		return _finish;
	}

	public bool isSuccesful ()
	{
		return _sucessful;
	}

	public EffectModel getModel ()
	{
		return _effectModel;
	}

	public EffectAudioData getData ()
	{
		return _effectAudioData;
	}

	public void setEffect (Effect effect)
	{
		_effect = effect;
	}

	public void setVolume (float volume)
	{
		getData ().mainSoundPlayer.getAudioSource ().volume = volume;
		if (getData ().lowSoundPlayer != null) {
			getData ().lowSoundPlayer.getAudioSource ().volume = volume;
		}
	}
}
