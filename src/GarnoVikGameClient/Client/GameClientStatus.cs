/*
 * Tracks whether the app is connected, paused or disconnected, driven by Unity's application pause
 * callbacks. A resume that comes more than PAUSE_LIMIT_SEC of real time after the pause moves the
 * state to disconnected. That raises the about-to-disconnect event, closes the socket client and
 * reloads the game flow. setWaitForReloalIfPauseLimitExceed(true) holds that reload back until the
 * flag is cleared. Disconnected is final: setState ignores every later change.
 */
using UnityEngine;
using GarnoVik.Loading;

namespace GarnoVik.Game
{
    public class GameClientStatus : MonoBehaviour
    {
        //a node stays online 120 sec past its last NodeUpdate
        public const float PAUSE_LIMIT_SEC = 120f;

        public enum State
        {
            connected,
            paused,
            disconected
        }

        public delegate void GameClientIsAboutToDisconnect();
        public event GameClientIsAboutToDisconnect OnGameClientIsAboutToDisconnect;

        State _state;
        float _pausedSinceSec;
        bool _waitForReload;
        bool _reloadPending;

        public void Awake()
        {
            _state = State.connected;
            _reloadPending = false;
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                setState(State.paused);
            }
            else if (_state == State.paused)
            {
                // Worked example: paused at 100 s and resumed at 250 s gives 150 > 120, so the
                // client disconnects; a resume at 200 s gives 100 and stays connected.
                bool pauseLimitExceeded = Time.realtimeSinceStartup - _pausedSinceSec > PAUSE_LIMIT_SEC;
                setState(pauseLimitExceeded ? State.disconected : State.connected);
            }
        }

        public void setState(State state)
        {
            // Once disconnected, no later pause or resume can change the state, so the reload is
            // requested at most once from here.
            if (_state == State.disconected)
            {
                return;
            }
            _state = state;
            if (state == State.paused)
            {
                _pausedSinceSec = Time.realtimeSinceStartup;
            }
            else if (state == State.disconected)
            {
                if (_waitForReload)
                {
                    // The reload is only recorded here; setWaitForReloalIfPauseLimitExceed(false)
                    // performs it later.
                    _reloadPending = true;
                }
                else
                {
                    disconnectAndReload();
                }
            }
        }

        public void setWaitForReloalIfPauseLimitExceed(bool waitF)
        {
            _waitForReload = waitF;
            if (!waitF && _reloadPending)
            {
                disconnectAndReload();
            }
        }

        void disconnectAndReload()
        {
            // The flag is cleared before listeners run, so a second call to
            // setWaitForReloalIfPauseLimitExceed(false) does not reload again.
            _reloadPending = false;
            if (OnGameClientIsAboutToDisconnect != null)
            {
                OnGameClientIsAboutToDisconnect();
            }
            Client.disconnectSocketClient();
            StartGameFlow.Instance.reload();
        }
    }
}
