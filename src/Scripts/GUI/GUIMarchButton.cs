/*
 * Shows the remaining time of one big-map march. trackMove must be called first: it finds the time
 * text, subscribes to the move's time and arrival events, and shows the current time. When the
 * march arrives back at its origin, the dispatcher destroys the button, and OnDestroy then
 * unsubscribes. A click selects the move, loading the big-map scene first if it is closed. The
 * nested comparer sorts buttons by remaining seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GUIMarchButton : MonoBehaviour
{
    private MovableItem _move;
    private TextMeshProUGUI _timeText;

    public void trackMove(MovableItem move)
    {
        _move = move;
        _timeText = transform.Search<TextMeshProUGUI>("MoveTimeText");
        _move.OnTimeChanged += onTimeChanged;
        _move.OnBigMapMoveArrivedAtOrigin += onMoveArrivedAtOrigin;
        onTimeChanged(TimeUtils.getTimeString(_move.getTimeSec()));
    }

    public BigMapMoveInfo getMoveInfo()
    {
        return _move.getMoveInfo();
    }

    private void onTimeChanged(string newTime)
    {
        _timeText.text = newTime;
    }

    private void onMoveArrivedAtOrigin()
    {
        Singleton<GUIMarchButtonsDispatcher>.Instance.destroyMarchBtn(this);
    }

    public void onClickHandler()
    {
        // Clicks during a scene load are ignored.
        if (Singleton<SceneManager>.Instance.isLoadingScene())
            return;

        BigMap bigMap = Singleton<BigMap>.Instance;
        if (bigMap.bigMapOpen)
        {
            bigMap.getMoveController().setMoveInfoSelected(getMoveInfo().moveID, true);
        }
        else
        {
            bigMap.getMoveController().setMoveInfoSelected(getMoveInfo().moveID, false);
            Singleton<SceneManager>.Instance.loadBigMapScene();
        }
    }

    void OnDestroy()
    {
        // This guards buttons destroyed before trackMove was ever called.
        if (_move != null)
        {
            _move.OnTimeChanged -= onTimeChanged;
            _move.OnBigMapMoveArrivedAtOrigin -= onMoveArrivedAtOrigin;
        }
    }

    public class CompareGUIMarchButton : IComparer<GUIMarchButton>
    {
        public int Compare(GUIMarchButton x, GUIMarchButton y)
        {
            // Ascending order: the march with less time left sorts first; both buttons must
            // already be tracking a move.
            return x._move.getTimeSec().CompareTo(y._move.getTimeSec());
        }
    }
}
