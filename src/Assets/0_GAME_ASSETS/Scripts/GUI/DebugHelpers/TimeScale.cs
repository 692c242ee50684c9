/*
 * Reads and sets Unity's global Time.timeScale, which scales all game-time-based updates at once.
 */
using UnityEngine;

public class TimeScale : MonoBehaviour
{
    public float getTimeScale()
    {
        return Time.timeScale;
    }

    public void setTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }
}
