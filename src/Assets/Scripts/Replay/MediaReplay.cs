/*
 * Plays back a ReplayLog's command list against the live battle map. A clock, elapsed, starts at
 * the first command's timestamp and advances by the scaled frame time. Each update runs, in order,
 * every command whose stamp the clock has reached: it spends the matching attack item and spawns a
 * unit or casts a spell at the recorded cell. timeScale sets playback speed and is mirrored into
 * GlobalTimePlanner's battle time scale. The EndBattle command or the controller's end event stops
 * playback; the event also unsubscribes and returns speed to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Replay
{
    public class MediaReplay
    {
        public const bool DEBUG_REPLAY_ON = false;
        public const bool USE_DT_REPLAY_ON = false;

        public const int MAX_PLAY_FOWARD = 4;
        public const int SEC_BEFORE_FIRST_SPAWN = 5;

        public static System.Text.StringBuilder sb = new System.Text.StringBuilder();

        private GarnovikTMemoryStream memStream;
        private IList<BattleCMD> battleCMDs;
        private ReplayLog replayLog;

        private int timeScale;
        private int timeScaleOnPaused;
        private int cmdIndx;
        private IDictionary<(TID, int), int> atkItemToIndx;
        private BattleMap battleMap;
        private double elapsed;
        private bool firstFrame, endBattle;

        /// <summary>
        /// The log must hold at least one command, since the clock starts from the first one.
        /// </summary>
        public MediaReplay(ReplayLog replay)
        {
            battleCMDs = replay.getBattleCMDSeq();
            elapsed = battleCMDs[0].timeStamp;
            replayLog = replay;
            timeScale = 1;
            battleMap = BattleMap.Instance;
            firstFrame = true;

            GlobalTimePlanner.Instance.setBattleTimeScale(timeScale);

            BattleMap.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnEndBattle += onEndBattle;
        }

        /// <summary>
        /// Keyed by (TID, level) so recorded models can find their attack item index; two items
        /// with the same pair would make Add throw.
        /// </summary>
        private void initAtkItemsToIndx()
        {
            atkItemToIndx = new Dictionary<(TID, int), int>();
            IList<AttackItem> atkItems = battleMap.getAttackManager().getAttackItems().getItems();
            for (int i = 0; i < atkItems.Count; i++)
            {
                atkItemToIndx.Add((atkItems[i].getTID(), atkItems[i].getLevel()), i);
            }
        }

        public void update(ref float dt)
        {
            if (firstFrame)
            {
                firstFrame = false;
                initAtkItemsToIndx();
            }
            if (endBattle) return;

            // dt is scaled in place, so any changed value is reported to GlobalTimePlanner.
            float tmpDt = dt;
            // ###### Update State Machines. ######
            updateCMDs(ref dt);
            // ##################################

            if (tmpDt != dt)
                GlobalTimePlanner.Instance.battleDtChanged(tmpDt, dt);
        }

        public void updateCMDs(ref float dt)
        {
            if (firstFrame)
            {
                firstFrame = false;
                initAtkItemsToIndx();
            }

            // At 2x, a 0.016 frame advances the clock by 0.032; at 0 (paused) the clock stands
            // still.
            dt = dt * timeScale;
            // The clock is checked before it advances, so commands at the first stamp run on the
            // first frame. The loop relies on the list ending with EndBattle, which the recorder
            // appends, to stop before cmdIndx runs past it.
            while (!endBattle && elapsed >= battleCMDs[cmdIndx].timeStamp)
            {
                switch (battleCMDs[cmdIndx].cmd)
                {
                    case CMD.SpawnUnit:
                        int auIndx = atkItemToIndx[(battleCMDs[cmdIndx].model.getTID(), battleCMDs[cmdIndx].model.getLevel())];
                        battleMap.getAttackManager().getAttackItems().performAction(auIndx);
                        battleMap.tryToSpawnUnit(battleCMDs[cmdIndx].cell);
                        break;
                    case CMD.CastSpell:
                        int asIndx = atkItemToIndx[(battleCMDs[cmdIndx].model.getTID(), battleCMDs[cmdIndx].model.getLevel())];
                        battleMap.getAttackManager().getAttackItems().performAction(asIndx);
                        battleMap.tryToSpawnSpell(battleCMDs[cmdIndx].cell);
                        break;
                    case CMD.EndBattle:
                        endBattle = true;
                        battleMap.getAttackManager().getBattleController().endTheBattle();
                        break;
                }
                cmdIndx++;
            }
            elapsed += dt;
        }

        private void onEndBattle()
        {
            endBattle = true;
            BattleMap.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnEndBattle -= onEndBattle;
            stopReplay();
        }

        public void stopReplay()
        {
            timeScale = 1;
            GlobalTimePlanner.Instance.setBattleTimeScale(timeScale);
        }

        public void playAgain()
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().
                downloadAndPlayReplay(replayLog.getReplayID());
        }

        public float playFoward()
        {
            // Cycles speed 1, 2, 4, then back to 1; while paused the scale is 0 and stays 0.
            timeScale = (timeScale * 2 <= 4) ? timeScale * 2 : 1;
            GlobalTimePlanner.Instance.setBattleTimeScale(timeScale);
            return timeScale;
        }

        public void pause(bool pause)
        {
            if (pause)
            {
                // The current speed is kept so unpausing can restore it.
                timeScaleOnPaused = timeScale;
                timeScale = 0;
            }
            else
            {
                timeScale = timeScaleOnPaused;
            }
            GlobalTimePlanner.Instance.setBattleTimeScale(timeScale);
        }

        public ReplayLog getReplayLog()
        {
            return replayLog;
        }
    }
}
