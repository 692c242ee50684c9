/*
 * Creates, tracks and removes running effects, and switches the village ambient sound on scene
 * changes. Effects come from an EffectFactory and stay in _listEffects until removeEffect or
 * removeEffectByName drops them. Removal is either immediate or, with a fade time, a volume fade
 * on the audio. After the fade, a timer's EffectFadeOutComplete callback removes the effect
 * through the BattleMap singleton's manager.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

public class EffectManager
{
	private class EffectFadeOutComplete : TimePlanner.ITimePlannerComplete
	{
		private Effect _effect;

		public EffectFadeOutComplete (Effect effect)
		{
			_effect = effect;
		}

		public void onTimeComplete ()
		{
			if (_effect != null) {
				Singleton<BattleMap>.Instance.getEffectManager ().removeEffect (_effect);
			}
		}
	}

	private EffectFactory _effectFactory;
	private AudioManager _audioMan;
	private List<Effect> _listEffects;
	/// <summary>
	/// True while the village sound counts as playing; it keeps the village effect from being
	/// started twice.
	/// </summary>
	private bool playingSound;

	public EffectManager (BattleMap world)
	{
		_effectFactory = new EffectFactory (world, this);
		_listEffects = new List<Effect> ();
		_audioMan = Singleton<AudioManager>.Instance;
		Singleton<SceneManager>.Instance.OnBattleMapSceneStartLoading += onBattleMapScene;
		Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += onMapScene;
	}

	public Effect addEffectAndPlay (string effectName, float duration = 0, float posX = 0, float posY = 0, float debugDamageRad = 0, float angle = 0)
	{
		Effect effect = _effectFactory.createEffect (effectName, duration, posX, posY, debugDamageRad, angle);
		if (effect != null) {
			// Only the image gets the duration; audio and particle play with 0.
			effect.playEffects (0, 0, duration);
		}
		// The effect is added even when the factory returns null.
		_listEffects.Add (effect);
		return effect;
	}

	public void removeEffect (Effect effect, float timeFade = 0)
	{
		if (effect.isBeingRemoved ()) {
			return;
		}
		// With no fade, the effect is found by reference, finished without calling back into
		// checkIfFinish, destroyed and dropped. With a fade, only an effect that has audio is
		// acted on.
		if (timeFade <= 0) {
			Effect element = _listEffects.Find (effect.Equals);
			if (element != null) {
				if (!element.isFinish ()) {
					element.finish (false);
				}
				element.destroy ();
				_listEffects.Remove (element);
			}
		} else {
			if (effect.hasAudio ()) {
				removeEffectAudio (effect, timeFade);
			}
		}
	}

	private void removeEffectAudio (Effect effect, float timeFade = 0)
	{
		if (effect == null || effect.getEffectAudio () == null || effect.getEffectAudio ().getData () == null) {
			return;
		}
		AudioPlayer aPlayer = effect.getEffectAudio ().getData ().mainSoundPlayer;
		float actVol = _audioMan.soundIsMusic (effect.getModel ().Name) ? _audioMan.getVolumeMusic () : _audioMan.getVolumeSFX ();
		// The fade starts from the lower of the source's current volume and the music or SFX
		// volume, e.g. 0.8 and 0.5 gives 0.5, and falls to 0 over timeFade.
		actVol = Mathf.Min (effect.getEffectAudio ().getData ().mainSoundPlayer.getAudioSource ().volume, actVol);
		Singleton<CCActionManager>.Instance.AddAction (new CCActionFadeOutAudio (timeFade, actVol, 0), aPlayer, false);
		aPlayer = effect.getEffectAudio ().getData ().lowSoundPlayer;
		if (aPlayer != null) {
			actVol = Mathf.Min (effect.getEffectAudio ().getData ().lowSoundPlayer.getAudioSource ().volume, actVol);
			Singleton<CCActionManager>.Instance.AddAction (new CCActionFadeOutAudio (timeFade, actVol, 0), aPlayer, false);
		}
		// When the timer completes, the effect is removed with no fade.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), timeFade, new EffectFadeOutComplete (effect), timeFade);
	}

	public void removeEffectByName (string effect, float timeFade = 0)
	{
		List<Effect> toDelete = new List<Effect> ();
		// Walks backward and collects immediate removals separately, so _listEffects is not
		// changed mid-loop. Those effects are finished and dropped without destroy().
		for (int i = _listEffects.Count - 1; i >= 0; i--) {
			if (_listEffects [i] == null) {
				continue;
			}
			if (_listEffects [i].getModel () != null && _listEffects [i].getModel ().Name.CompareTo (effect) == 0) {
				if (timeFade <= 0) {
					toDelete.Add (_listEffects [i]);
				} else {
					removeEffect (_listEffects [i], timeFade);
				}
			}
		}
		for (int i = toDelete.Count - 1; i >= 0; i--) {
			toDelete [i].finish (false);
			_listEffects.Remove (toDelete [i]);
		}
	}

	public void onBattleMapScene (IScene oldScene, IScene newScene)
	{
		// Entering the village starts the village sound once and fades battle sounds over 2
		// seconds; attack and replay fade the village sound out and clear the flag.
		if (newScene.getOpenMode () == EScene.Village) {
			if (!playingSound) {
				playingSound = true;
				Singleton<BattleMap>.Instance.addEffectAndPlay ("Village", 0, 0, 0, 0, 0);
				Singleton<BattleMap>.Instance.getEffectManager ().removeEffectByName ("Battle", 2);
				Singleton<BattleMap>.Instance.getEffectManager ().removeEffectByName ("PreBattle", 2);
			}
		} else if (newScene.getOpenMode () == EScene.Attack) {
			if (playingSound) {
				Singleton<BattleMap>.Instance.getEffectManager ().removeEffectByName ("Village", 2);
				playingSound = false;
			}
		} else if (newScene.getOpenMode () == EScene.Replay) {
			if (playingSound) {
				Singleton<BattleMap>.Instance.getEffectManager ().removeEffectByName ("Village", 2);
				playingSound = false;
			}
		}
	}

	public void onMapScene ()
	{
		if (!playingSound) {
			playingSound = true;
			Singleton<BattleMap>.Instance.addEffectAndPlay ("Village", 0, 0, 0, 0, 0);
		}

	}
}
