/*
 * Base for tap handlers: it subscribes onTap to TouchController's OnTap in Start and unsubscribes
 * on destroy if the controller still exists.
 */
using UnityEngine;

public abstract class TouchOnTapListener : MonoBehaviour
{
    void Start()
    {
        Singleton<TouchController>.Instance.OnTap += onTap;
    }

    void OnDestroy()
    {
        if (Singleton<TouchController>.Instance != null)
        {
            Singleton<TouchController>.Instance.OnTap -= onTap;
        }
    }

    protected abstract void onTap(Vector2 worldPos);
}
