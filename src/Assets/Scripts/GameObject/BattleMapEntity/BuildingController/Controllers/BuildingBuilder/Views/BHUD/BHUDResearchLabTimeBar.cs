/*
 * Shows a fill bar and a countdown for the research running in a research lab. init sets the
 * building's name as the label, tints the bar and, if research is on, stores the lab's TimePlanner
 * and shows the HUD. Research start stores the planner and enables the component, so that Unity's
 * per-frame Update polls the planner to refill the bar and rewrite the text. Finish disables the
 * component and hides the HUD. After the battle map scene loads, the planner is looked up again
 * from the lab's planning ID, or the HUD is disabled when no research is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDResearchLabTimeBar : BHUD
{
	private TMPro.TextMeshProUGUI _text;
	private Image _bar;
	/// <summary>
	/// Public so it can be set in the inspector; it only colors the label text.
	/// </summary>
	public Color _defaultColor = Color.white;

    private bool _initialized;
    private ResearchLab _researchBuilding;
    /// <summary>
    /// The planner polled each frame by Update; it is set by onResearchStart and onBattleMapLoaded.
    /// </summary>
    private TimePlanner _timePlanner;

	public override void init()
	{
        if (_initialized) return;
		base.init();
        _initialized = true;

		_text = GetComponentInChildren<TMPro.TextMeshProUGUI>();
		_text.color = _defaultColor;	// no problem with monsters
		_text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());

		_bar = transform.Find("ProductionBarSprite").GetComponent<Image>();
		// The bar tint is fixed and does not follow _defaultColor.
		_bar.color = Color.magenta;

        _researchBuilding = _bmEntity as ResearchLab;
        if (_researchBuilding != null)
        {
            var isOn = _researchBuilding.isResearchingOn();
            if (isOn)
            {
                var unit = _researchBuilding.getUnitResearching();
                // A unit in progress is checked first, and the spell is used otherwise.
                var tid = unit != null ? unit.TID : _researchBuilding.getSpellResearching().TID;
                var planner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(_researchBuilding.getTimePlanningID());
                onResearchStart(tid, planner);
                // onResearchStart already calls show, so this repeats it without changing
                // anything.
                show();
            }
            else hide();
        }
    }

	protected override void registerAllListeners()
	{
		setPositionInMiddleTop();

		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
			var lab = (ResearchLab)_bmEntity;
			lab.OnRegisterListenersHandler += onRegisterListenersHandler; //	register listeners on TPs to be able to open the item panel from TB
			lab.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            // Lets the bar pick up the planner again after the battle map is reloaded.
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;

			onRegisterListenersHandler();
		}
	}

    private void onRegisterListenersHandler()
    {
        // Detaching first means repeated registration never adds the same handler twice.
        onRemoveListenersHandler();

        var lab = (ResearchLab)_bmEntity;
        lab.OnResearchStart += onResearchStart;
        lab.OnResearchPause += onResearchPause;
        lab.OnResearchFinish += onResearchFinish;
    }
    private void onRemoveListenersHandler()
    {
        var lab = (ResearchLab)_bmEntity;
        lab.OnResearchStart -= onResearchStart;
        lab.OnResearchPause -= onResearchPause;
        lab.OnResearchFinish -= onResearchFinish;
    }

    private void onBattleMapLoaded()
    {
        // Relies on init having set _researchBuilding. With no research running, disabling the
        // component stops Update.
        if (!_researchBuilding.isResearchingOn())
        {
            enabled = false;
            hide();
            return; //	prevents from bug (entering from construction speed up panel)
        }

        _timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(_researchBuilding.getTimePlanningID());
        enabled = true;
        show();
    }

    private void onResearchStart(TID tid, TimePlanner planner)
    {
        // Replaces any earlier planner, and re-enabling the component restarts the per-frame
        // polling.
        _timePlanner = planner;
        enabled = true;
        show();
    }

    private void onResearchPause(bool pause)
    {
        // Pausing only hides the HUD; the component stays enabled, so Update keeps polling.
        if (pause) hide();
        else show();
    }

    private void onResearchFinish()
    {
        // Disabling the component stops Update, so the bar keeps its last fill until it is shown
        // again.
        enabled = false;
        hide();
    }

    private void Update()
    {
		if(_timePlanner != null)
			onRemainingSecChanged((float) _timePlanner.remainingTotalTimeSec, (float) _timePlanner.totalTimeSec);
    }

	public override void setPositionInMiddleTop() 
	{
		base.setPositionInMiddleTop();
	}

	private void onRemainingSecChanged(float remainingSec, float totalSec) 
	{
		// The fill is the elapsed fraction; for example, 30 s remaining of 120 s gives 1 - 0.25 =
		// 0.75.
		var factor = 1 - remainingSec / totalSec;
		_bar.fillAmount = factor;

		// The string is built from one second more than what remains, so 9.5 s remaining is
		// formatted from 10.5.
		string timeStr = TimeUtils.getTimeString(remainingSec + 1);
		_text.text = timeStr;
    }

    public override void show()
    {
        base.show();
    }
        
    public override void hide()
    {
        base.hide();
    }

    private void OnDestroy()
    {
        if (_researchBuilding != null)
        {
            _researchBuilding.OnResearchStart -= onResearchStart;
            _researchBuilding.OnResearchFinish -= onResearchFinish;
            _researchBuilding.OnRegisterListenersHandler -= onRegisterListenersHandler;
            _researchBuilding.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        // The scene manager may already be gone during teardown, so the unsubscribe is guarded.
        if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // On resume, the bar and text are refreshed at once from the planner instead of waiting
        // for the next frame.
        if (!paused) Update();
    }
}
