/*
 * Shows a collection signal over a resource building when the building raises OnShowSignal. The
 * signal is tinted red while OnCollectorFull reports full and white otherwise. It starts hidden,
 * and after a battle-map load an active signal whose CanvasGroup alpha was zero is made opaque
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDSignalCollector : BHUD
{
	public override void init()
	{
		base.init();
		setPositionInMiddleTop();

		hide();
	}

	protected override void registerAllListeners() 
	{
		var brc = (BuildingResource)_bmEntity;
		// Pairing -= with += keeps exactly one subscription when registerAllListeners runs more
		// than once.
		brc.OnShowSignal -= setShow;
		brc.OnShowSignal += setShow;

		brc.OnCollectorFull -= collectorFull;
		brc.OnCollectorFull += collectorFull;

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= OnBattleMapLoaded;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += OnBattleMapLoaded;
    }

    private void OnBattleMapLoaded()
    {
        var cg = GetComponent<CanvasGroup>();
        // Only an active object at zero or lower alpha is reset; a missing CanvasGroup is skipped.
        if (gameObject.activeSelf && cg != null && cg.alpha <= 0)
        {
            cg.alpha = 1f;
        }
    }

	public void setShow(bool showSignal)
	{       
		if (showSignal) show();
		else hide();
	}

	public void collectorFull(bool full)
	{
		if (full) setColor(Color.red);
		else setColor(Color.white);
	}

	private void setColor(Color color)
	{
		var image = GetComponent<Image>();
		// The comparison skips assigning a color the Image already has.
		if (image.color != color) image.color = color;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The cast requires the entity to be a BuildingResource, matching the cast in
		// registerAllListeners.
		var brc = (BuildingResource)_bmEntity;
		brc.OnCollectorFull -= collectorFull;
		brc.OnShowSignal -= setShow;

		if (Singleton<SceneManager>.Instance != null)
		{
		    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= OnBattleMapLoaded;
		}
	}
}
