using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
	private AudioSource _audioSource;
	private float _endTime;

	public AudioSource getAudioSource()
	{
		if (_audioSource == null)
			_audioSource = GetComponent<AudioSource>();
		return _audioSource;
	}

	/// <summary>
	/// Plays the sound at its volume scaled by volumeScale (the volume of its category).
	/// </summary>
	public void play(Audio audio, float volumeScale)
	{
		AudioSource source = getAudioSource();
		source.clip = Resources.Load<AudioClip>(ResourcePaths.AudioPath + audio.sound);
		source.volume = audio.volume * volumeScale;
		source.pitch = audio.pitch;
		source.loop = audio.loop;
		source.Play();

		_endTime = Time.time;
		if (source.clip != null)
		{
			_endTime += source.clip.length / source.pitch;
		}
	}

	/// <summary>
	/// The sound is not playing any more: stopped, or a sound that does not loop came to its end.
	/// </summary>
	public bool isFinish()
	{
		AudioSource source = getAudioSource();
		return !source.isPlaying || (!source.loop && Time.time >= _endTime);
	}

	public void finish()
	{
		getAudioSource().Stop();
	}
}
