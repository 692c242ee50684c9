/*
 * Plays effect sounds through pooled players and keeps a list of the effects still sounding.
 * canPlaySound screens a model first. playSound then starts the main player, and the low player if
 * there is one, at the category volume and records the effect. Update drops finished effects each
 * frame, so the list feeds both the per-effect limit and the summed volume. getAudioPlayer draws
 * from the pool that Start sets up.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
	public const string MUSIC_CATEGORY = "Music";
	private const string AUDIO_PLAYER_PREFAB = "items/audio/AudioPlayer";

	public float _maxVolume = 4f;
	public float _volumeMusic = 1f;
	public float _volumeSFX = 1f;

	private List<EffectAudio> _playingAudios = new List<EffectAudio>();

	void Start()
	{
		PoolSystem.initAudioSourcePrefabPool(Resources.Load<GameObject>(AUDIO_PLAYER_PREFAB), transform);
	}

	void Update()
	{
		// Walks backwards so RemoveAt does not shift entries that are not yet checked.
		for (int i = _playingAudios.Count - 1; i >= 0; i--)
		{
			if (_playingAudios[i].isFinish() || _playingAudios[i].checkIfFinish())
			{
				_playingAudios.RemoveAt(i);
			}
		}
	}

	public bool canPlaySound(EffectModel model)
	{
		if (model == null || string.IsNullOrEmpty(model.Sound))
		{
			return false;
		}
		if (getVolume(model) <= 0f)
		{
			return false;
		}
		// A SoundMaxCount of zero or less means no limit. With 3 copies of the same effect name
		// playing and a limit of 3, a fourth is refused.
		return model.SoundMaxCount <= 0 || countPlaying(model) < model.SoundMaxCount;
	}

	public AudioPlayer getAudioPlayer()
	{
		return PoolSystem.audioSourcePrefabPool.newObject().GetComponent<AudioPlayer>();
	}

	public void playSound(EffectAudio effectAudio, float time)
	{
		EffectAudioData data = effectAudio.getData();
		float volume = getVolume(effectAudio.getModel());

		data.mainSoundPlayer.play(data.mainAudio, volume);
		if (data.lowSoundPlayer != null)
		{
			data.lowSoundPlayer.play(data.lowAudio, volume);
		}
		_playingAudios.Add(effectAudio);
	}

	public float getSumVolume()
	{
		float sum = 0f;
		for (int i = 0; i < _playingAudios.Count; i++)
		{
			EffectAudioData data = _playingAudios[i].getData();
			// Adds the volume actually set on each source, which AudioPlayer.play has already
			// scaled by the category volume.
			sum += data.mainSoundPlayer.getAudioSource().volume;
			if (data.lowSoundPlayer != null)
			{
				sum += data.lowSoundPlayer.getAudioSource().volume;
			}
		}
		return sum;
	}

	// over this sum of volumes new sounds play at their low-end volume
	public float getMaxVolume()
	{
		return _maxVolume;
	}

	public bool soundIsMusic(string effectName)
	{
		EffectModel model = BaseModel<EffectModel>.findByProperty("Name", effectName);
		return model != null && model.SoundCategory == MUSIC_CATEGORY;
	}

	public float getVolumeMusic()
	{
		return _volumeMusic;
	}

	public float getVolumeSFX()
	{
		return _volumeSFX;
	}

	private float getVolume(EffectModel model)
	{
		// Any category other than Music uses the SFX volume.
		return model.SoundCategory == MUSIC_CATEGORY ? _volumeMusic : _volumeSFX;
	}

	private int countPlaying(EffectModel model)
	{
		int count = 0;
		for (int i = 0; i < _playingAudios.Count; i++)
		{
			if (_playingAudios[i].getModel().Name == model.Name)
			{
				count++;
			}
		}
		return count;
	}
}
