/*
 * Shows a "research available" signal over a research lab when the lab is not upgrading, not
 * selected, not researching and can research something. registerAllListeners subscribes to
 * selection, upgrade start and finish, gold and food changes, the lab's research events and the
 * battle-map-loaded event. Most of these paths end in checkIfShow, which recomputes visibility.
 * OnDestroy removes the same set of listeners.
 */
using UnityEngine;

public class BHUDResearchSignal : BHUD
{
	public Color _defaultColor = Color.white;

	public override void init()
	{
		base.init();

        // The signal starts hidden; a later checkIfShow decides whether it appears.
        hide();
        setPositionInMiddleTop();

        GetComponent<UnityEngine.UI.Image>().color = _defaultColor;
	}

	public override void setPositionInMiddleTop() 
	{
		base.setPositionInMiddleTop();
	}

	protected override void registerAllListeners() 
	{
		// The explicit cast throws for any entity that is not a ResearchLab, so this component
		// belongs only on labs.
		ResearchLab rl = (ResearchLab)_bmEntity;

		_bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
		_bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
		// Changes in gold or food can change what the lab can research, so both re-run
		// checkIfShow.
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.GOLD, changeInResource);
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.FOOD, changeInResource);

        rl.OnResearchStart += onResearchStart;
        rl.OnResearchPause += onResearchPause;
        rl.OnResearchFinish += onResearchFinish;

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
	}

	protected void removeAllListeners()
	{
        ResearchLab rl = (ResearchLab)_bmEntity;

		_bmEntity.getListenersInterface().removeSelectedListener(setSelected);
		_bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
		// Each link of the chain is checked because the data singleton, the player or the resource
		// manager may already be gone when this runs from OnDestroy.
		if (  Singleton<DataPersistent>.Instance != null 
			&& Singleton<DataPersistent>.Instance.getMainPlayer() != null
			&& Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM() != null) 
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.GOLD, changeInResource);
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.FOOD, changeInResource);
		}
        rl.OnResearchStart -= onResearchStart;
        rl.OnResearchPause -= onResearchPause;
        rl.OnResearchFinish -= onResearchFinish;

		if (Singleton<SceneManager>.Instance != null) 
		{ 
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		}
	}

    private void onBattleMapSceneWasLoaded()
    {
        // Visibility is re-evaluated after a load only when the loaded scene is the village.
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            checkIfShow();
        }
    }

	public void setShow(bool showGraphic)
	{       
		if (showGraphic) show();
		else hide();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		removeAllListeners();
	}

	public void startUpgrade()
	{
		// Hides only while the component is active and enabled; otherwise the call does nothing.
		if (isActiveAndEnabled)
		{
			hide();
		}
	}

	public void finishUpgrade(bool ok)
	{
		// A lab still selected after its upgrade stays as it is; otherwise the deselect path runs
		// checkIfShow.
		if(!_bmEntity.getController().isSelected())
            setSelected(false);
    }
			
	public bool setSelected(bool selected)
	{
		// Selecting always hides the signal, and deselecting recomputes it.
		if (selected)
		{
			setShow(false);
		}
		else
		{
            checkIfShow();
        }

        return true;
	}

    private void changeInResource(int currentValue, int maxValue)
    {
        checkIfShow();
    }

    #region RESEARCH METHODS

    /// <summary>
    /// Research start only logs, and visibility is left unchanged.
    /// </summary>
    public void onResearchStart(TID tid, TimePlanner time)
    {
        Debug.Log("onResearchStart");
    }

    public void onResearchPause(bool full)
    {
        checkIfShow();
    }

    public void onResearchFinish()
    {
        checkIfShow();
    }

    #endregion

    /// <summary>
    /// Decision order: upgrading hides; selected leaves it as is; researching leaves it as is; idle
    /// and able to research shows it; idle and unable to research hides it.
    /// </summary>
    public void checkIfShow()
    {
        ResearchLab rl = (ResearchLab)_bmEntity;

        if (rl.getController().isUpgrading())
        {
            hide();
            return;
        }

        bool isSelected = rl.getController().isSelected();

        // Don't hide when you select it
        if (isSelected) return;

        // if is researching, don't show
        if (!rl.isResearchingOn())
        {
            // if can research
            if (rl.canResearchSomething())
            {
                // The visibility check avoids calling show again on a signal that is already
                // shown.
                if (!isVisible()) show();
            }
            else
            {
                hide();
            }
        }
    }
}
