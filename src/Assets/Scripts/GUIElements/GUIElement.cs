/*
 * Base for GUI panels: caches GUIManager in Awake and deactivates itself in Start, so panels start
 * hidden. show can mark a pop-up as open, and hide lets GUIManager recheck open pop-ups before
 * deactivating.
 */
using UnityEngine;

public class GUIElement : MonoBehaviour
{
    protected GUIManager _GUIManager;

    protected virtual void Awake()
    {
        _GUIManager = Singleton<GUIManager>.Instance;
    }

    protected virtual void Start()
    {
        gameObject.SetActive(false);
    }

    public virtual void show(bool addToPopUpOpen = true)
    {
        gameObject.SetActive(true);

        if (addToPopUpOpen)
        {
            _GUIManager.setSomePopUpOpen(true);
        }
    }

    public virtual void hide()
    {
        _GUIManager.checkSomePopUpOpen(this);
        gameObject.SetActive(false);
    }

    public bool isVisible()
    {
        return gameObject.activeSelf;
    }
}
