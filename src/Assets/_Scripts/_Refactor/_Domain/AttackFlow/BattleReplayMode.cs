/*
 * Sets up replay playback of a battle: building load triggers prepareForBattle, and when the
 * battle map scene loads the battle length is set from the replay log; both hooks are removed on
 * close.
 */
using UnityEngine;

public class BattleReplayMode : BattleMode
{
	private GarnoVik.Replay.ReplaySys replaySys;
	private GarnoVik.Replay.MediaReplay mediaReplay;

	public BattleReplayMode (AttackManager atkM)
		: base(atkM, 5, -1)
	{
		Singleton<JSONManager>.Instance.OnBuildingsWereLoaded += prepareForBattle;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
	}

	private void onBattleMapSceneWasLoaded ()
	{
		replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
		mediaReplay = replaySys.getMediaReplay();
		GarnoVik.Replay.ReplayLog log = mediaReplay.getReplayLog();
		
		double before = log.getBattleStartTime();
		double startBattleTime = log.getBattleCompleteTime();
		// Completion time minus start time, rounded up to whole seconds, e.g. 10.2 and 95.5 give
		// 86.
		int battleSec = Mathf.CeilToInt((float)(startBattleTime - before));

		battleCtrl.getBattleInfo().setTotalSec(battleSec);
		loadUnitInBattleCount ();
	}

	public override void onGameClose ()
	{
		base.onGameClose ();

		Singleton<JSONManager>.Instance.OnBuildingsWereLoaded -= prepareForBattle;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}
}
