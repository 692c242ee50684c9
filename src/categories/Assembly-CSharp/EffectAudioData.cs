/*
 * Pairs the main and optional low-end sound with the players that play them, and reports or forces
 * their end.
 */
using UnityEngine;

public class EffectAudioData
{
	public AudioPlayer mainSoundPlayer;
	public Audio mainAudio;
	public AudioPlayer lowSoundPlayer;
	public Audio lowAudio;

	public EffectAudioData ()
	{
		
	}

	public bool isFinish ()
	{
		// True when each non-null player is finished, so also true when neither is set.
		bool isFinish = true;
		if (mainSoundPlayer != null) {
			isFinish &= mainSoundPlayer.isFinish ();
		}
		if (lowSoundPlayer != null) {
			isFinish &= lowSoundPlayer.isFinish ();
		}
		return isFinish;
	}

	public void finish ()
	{
		if (mainSoundPlayer != null) {
			mainSoundPlayer.finish ();
		}
		if (lowSoundPlayer != null) {
			lowSoundPlayer.finish ();
		}
	}
}
