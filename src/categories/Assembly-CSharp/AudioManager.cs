using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sounds of the effects on pooled audio players: music and sound effects each at their volume, no more
/// copies of a sound at once than its model allows, and the quieter low-end volume when many sounds play together.
/// Frees each sound's players when it ends.
/// </summary>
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
		for (int i = _playingAudios.Count - 1; i >= 0; i--)
		{
			if (_playingAudios[i].isFinish() || _playingAudios[i].checkIfFinish())
			{
				_playingAudios.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// The effect has a sound, its category is not muted and it does not already play as many times as it may.
	/// </summary>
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
		return model.SoundMaxCount <= 0 || countPlaying(model) < model.SoundMaxCount;
	}

	public AudioPlayer getAudioPlayer()
	{
		return PoolSystem.audioSourcePrefabPool.newObject().GetComponent<AudioPlayer>();
	}

	/// <summary>
	/// Plays the main (and low-end) sound of the effect and watches it until it ends (its time, if over 0, is kept
	/// by the effect audio itself).
	/// </summary>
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

	/// <summary>
	/// The volume of all the sounds playing now.
	/// </summary>
	public float getSumVolume()
	{
		float sum = 0f;
		for (int i = 0; i < _playingAudios.Count; i++)
		{
			EffectAudioData data = _playingAudios[i].getData();
			sum += data.mainSoundPlayer.getAudioSource().volume;
			if (data.lowSoundPlayer != null)
			{
				sum += data.lowSoundPlayer.getAudioSource().volume;
			}
		}
		return sum;
	}

	/// <summary>
	/// Over this sum of volumes, new sounds play at their low-end volume.
	/// </summary>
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
