/*
 * Wraps a cached AudioSource and loads a clip by name. It records when a non-looping playback
 * should end, so isFinish can report it even if the source still claims to be playing.
 */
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
			// Length is divided by pitch: a 2 s clip at pitch 2 ends 1 s later. With no clip, the
			// end time is the moment play was called.
			_endTime += source.clip.length / source.pitch;
		}
	}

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
