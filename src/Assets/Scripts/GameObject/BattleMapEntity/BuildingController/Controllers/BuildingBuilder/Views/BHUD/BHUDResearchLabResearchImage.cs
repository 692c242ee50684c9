/*
 * Shows an icon of the unit or spell being researched above a research lab building. init sets the
 * first visibility from the lab's current state, and registerAllListeners hooks the lab's register
 * and unregister events so the research listeners can be attached and detached from the lab side.
 * Research start sets the icon and shows it, pause hides or shows it, and finish hides it. The
 * last icon's TID is cached so the sprite is only looked up again when the researched item
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDResearchLabResearchImage : BHUD
{
    /// <summary>
    /// Makes init run its body once even if it is called again.
    /// </summary>
    private bool _initialized;
    private ResearchLab _researchBuilding;
    /// <summary>
    /// Last TID whose icon was applied; setImage returns early when the incoming TID equals it.
    /// </summary>
    private TID _currentTID;

    public override void init()
    {
        if (_initialized) return;
        base.init();
        _initialized = true;

        // Null when the entity is not a ResearchLab, and visibility is then left as it was.
        _researchBuilding = _bmEntity as ResearchLab;
        if (_researchBuilding != null)
        {
            var isOn = _researchBuilding.isResearchingOn();
            if (isOn) show(); else hide();
        }

        setPositionInMiddleTop();
    }

    protected override void registerAllListeners()
    {
		// The casts to ResearchLab here and in the handlers rely on this TID check.
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
			var lab = (ResearchLab)_bmEntity;
			lab.OnRegisterListenersHandler += onRegisterListenersHandler; //	register listeners on TPs to be able to open the item panel from TB
			// The lab can later raise these events to reattach or drop the research listeners.
			lab.OnUnRegisterListenersHandler += onRemoveListenersHandler;

			// Runs once now so that research already in progress is shown without waiting for a
			// new start event.
			onRegisterListenersHandler();
		}
    }

    private void onRegisterListenersHandler()
    {
        // Removing first means repeated calls never attach a handler twice, since removing a
        // handler that is not attached does nothing.
        onRemoveListenersHandler();

        var lab = (ResearchLab)_bmEntity;
        lab.OnResearchStart += onResearchStart;
        lab.OnResearchPause += onResearchPause;
        lab.OnResearchFinish += onResearchFinish;

        if (lab.isResearchingOn())
        {
            var planner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(lab.getTimePlanningID());
            // A spell in progress takes priority; otherwise a unit is assumed to be researching.
            var tid = lab.getSpellResearching() != null ? lab.getSpellResearching().TID : lab.getUnitResearching().TID;
            onResearchStart(tid, planner);
        }
    }
    private void onRemoveListenersHandler()
    {
        var lab = (ResearchLab)_bmEntity;
        lab.OnResearchStart -= onResearchStart;
        lab.OnResearchPause -= onResearchPause;
        lab.OnResearchFinish -= onResearchFinish;
    }

    private void onResearchStart(TID tid, TimePlanner planner)
    {
        setImage(tid);
        show();
    }

    private void onResearchPause(bool pause)
    {
        if (pause) hide();
        else show();
    }

    private void onResearchFinish()
    {
        hide();
    }

    public override void setPositionInMiddleTop()
    {
        base.setPositionInMiddleTop();

        // Moves the HUD one world unit to the left of the middle-top position computed by the base
        // class.
        transform.position += Vector3.right * -1;
    }

	private void setImage(TID tid)
	{
        if (_currentTID != tid)
        {
            _currentTID = tid;

            // The player's research level for this TID picks which model level supplies the icon.
            var level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
            var unitModel = BaseModel<UnitModel>.getByTID(tid, level);
            var iconExportName = string.Empty;
            // A unit model is tried first; when none exists for the TID and level, the spell model
            // supplies the icon name.
            if (unitModel != null) iconExportName = unitModel.IconExportName;
            else iconExportName = BaseModel<SpellModel>.getByTID(tid, level).IconExportName;
            var sprite = SpriteCache.Instance.getGUISprite(iconExportName);

            // Requires a child named "UnitImage" that carries an Image component.
            transform.Find("UnitImage").GetComponent<Image>().sprite = sprite;
        }
	}

    private void OnDestroy()
    {
        onRemoveListenersHandler();
        // The lab's re-registration hooks are only removed when the entity really is a
        // ResearchLab.
        ResearchLab lab = _bmEntity as ResearchLab;
        if (lab != null)
        {
            lab.OnRegisterListenersHandler -= onRegisterListenersHandler;
            lab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
    }

}
