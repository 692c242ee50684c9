/*
 * Keeps an in-memory list of replay logs and the media objects used to record or play one replay.
 * Logs are added one at a time, found by ID, or split into attack and defense lists using
 * isAttackReplay. A bulk state change is reported through a single Client.sendCmd call. Recording
 * is switched by replacing the recorder, and playback is prepared by aboutToPlayReplay, which
 * caches the log and builds a new MediaReplay from it.
 */
using System.Collections.Generic;
using GarnoVik.Game;

namespace GarnoVik.Replay
{
    public class ReplaySys
    {
        /// <summary>
        /// Nothing here ever removes logs. findReplay returns the first match, so a log added later
        /// with a duplicate ID is never found.
        /// </summary>
        private IList<ReplayLog> replayLogs;
        private MediaRecorder mediaRecorder;
        private MediaReplay mediaReplay;
        private ReplayLog replayCached;

        public ReplaySys()
        {
            replayLogs = new List<ReplayLog>();
        }

        public void addReplayLog(ReplayLog replayLog)
        {
            replayLogs.Add(replayLog);
        }

        /// <summary>
        /// Linear search using string equality on the ID. On a miss the out value is null and false
        /// is returned.
        /// </summary>
        public bool findReplay(string replayID, out ReplayLog replayLog)
        {
            for (int i = 0; i < replayLogs.Count; i++)
            {
                if (replayLogs[i].getReplayID() == replayID)
                {
                    replayLog = replayLogs[i];
                    return true;
                }
            }
            replayLog = null;
            return false;
        }

        /// <summary>
        /// Builds a new list on each call, so callers can change it without touching the stored
        /// logs. This filter and the defender one together cover every log exactly once.
        /// </summary>
        public IList<IShortReplayLog> getAttackReplaysLog()
        {
            IList<IShortReplayLog> attackLogs = new List<IShortReplayLog>();
            for (int i = 0; i < replayLogs.Count; i++)
            {
                if (replayLogs[i].isAttackReplay())
                    attackLogs.Add(replayLogs[i]);
            }
            return attackLogs;
        }

        public IList<IShortReplayLog> getDefenderReplaysLog()
        {
            IList<IShortReplayLog> defenderLogs = new List<IShortReplayLog>();
            for (int i = 0; i < replayLogs.Count; i++)
            {
                if (!replayLogs[i].isAttackReplay())
                    defenderLogs.Add(replayLogs[i]);
            }
            return defenderLogs;
        }

        /// <summary>
        /// Only logs currently in state from are moved. One command is sent, and only if at least
        /// one log changed, carrying both states as integer strings. Example: with three logs, two
        /// of them in from, both are set to to and a single command goes out.
        /// </summary>
        public void setAllReplaysState(ReplayLog.State from, ReplayLog.State to)
        {
            bool changed = false;
            for (int i = 0; i < replayLogs.Count; i++)
            {
                if (replayLogs[i].getState() == from)
                {
                    replayLogs[i].setState(to);
                    changed = true;
                }
            }
            if (changed)
                Client.sendCmd(CMD.SetReplaysState, this, ((int)from).ToString(), ((int)to).ToString());
        }

        #region record

        public MediaRecorder getMediaRecorder()
        {
            return mediaRecorder;
        }

        /// <summary>
        /// Any existing recorder is cleared and dropped first, so calling with true again starts a
        /// fresh recorder. Calling with false leaves it null.
        /// </summary>
        public void setMediaRecorder(bool on)
        {
            if (mediaRecorder != null)
            {
                mediaRecorder.clear();
                mediaRecorder = null;
            }
            if (on)
                mediaRecorder = new MediaRecorder();
        }

        #endregion

        #region play

        public MediaReplay getMediaReplay()
        {
            return mediaReplay;
        }

        public ReplayLog getReplayCached()
        {
            return replayCached;
        }

        /// <summary>
        /// Must run before getMediaReplay is used for playback. Each call replaces the previous
        /// MediaReplay and the cached log.
        /// </summary>
        public void aboutToPlayReplay(ReplayLog replayLog)
        {
            replayCached = replayLog;
            mediaReplay = new MediaReplay(replayLog);
        }

        /// <summary>
        /// Only loads a battle map scene in replay mode for this ID. It does not call
        /// aboutToPlayReplay itself.
        /// </summary>
        public void downloadAndPlayReplay(string replayID)
        {
            Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(replayID, EScene.Replay));
        }

        #endregion
    }
}
