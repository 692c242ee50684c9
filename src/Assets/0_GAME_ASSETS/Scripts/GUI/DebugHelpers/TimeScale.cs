using UnityEngine;

/// <summary>
/// The speed the game runs at (Unity's time scale), changed by the debug menu while it loads and tests maps.
/// </summary>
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
