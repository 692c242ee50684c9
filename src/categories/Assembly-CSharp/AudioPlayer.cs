using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
	private AudioSource _audioSource;

	public AudioSource getAudioSource()
	{
		if (_audioSource == null)
			_audioSource = GetComponent<AudioSource>();
		return _audioSource;
	}
}
