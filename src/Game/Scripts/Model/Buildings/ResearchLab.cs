/*
 * A building that researches one unit or spell level at a time. startResearch stores the model,
 * pays its cost, registers a timer under the building ID whose completion calls finishResearch,
 * raises OnResearchStart and tells the server. finishResearch raises the stored level by one and
 * clears all state. An upgrade of the lab itself pauses research until it finishes, and
 * OnResearchPause reports each change.
 */
using System.Collections.Generic;
using GarnoVik.Game;

public class ResearchLab : ListenedBuilding
{
    public delegate void TimePlannerDelegate(TID tid, TimePlanner timePlanner);
    public delegate void BoolDelegate(bool value);
    public delegate void EmptyDelegate();

    public event TimePlannerDelegate OnResearchStart;
    public event BoolDelegate OnResearchPause;
    public event EmptyDelegate OnResearchFinish;

    /// <summary>
    /// At most one of these two is set, because each setter clears the other.
    /// </summary>
    private UnitModel _unitResearching;
    private SpellModel _spellResearching;
    private bool _researching;
    private bool _paused;

    public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id)
    {
        bool result = base.init(world, buildingModel, team, cell, level, id);

        // Pause hooks are attached only in the village, matching the scene check in the base
        // class.
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            getListenersInterface().addStartUpgradeListener(startUpgrade);
            getListenersInterface().addFinishUpgradeListener(finishUpgrade);
        }

        return result;
    }

    /// <summary>
    /// An upgrade started during research pauses it; without active research nothing changes.
    /// </summary>
    private void startUpgrade()
    {
        if (_researching)
        {
            _paused = true;
            if (OnResearchPause != null)
            {
                OnResearchPause(true);
            }
        }
    }

    /// <summary>
    /// Resumes only research this lab paused, whether or not the upgrade succeeded.
    /// </summary>
    private void finishUpgrade(bool ok)
    {
        if (_paused)
        {
            _paused = false;
            if (OnResearchPause != null)
            {
                OnResearchPause(false);
            }
        }
    }

    public int getTimePlanningID()
    {
        return getID();
    }

    public void setUnitResearching(UnitModel unitModel)
    {
        _unitResearching = unitModel;
        _spellResearching = null;
    }

    public void setSpellResearching(SpellModel spellModel)
    {
        _spellResearching = spellModel;
        _unitResearching = null;
    }

    public UnitModel getUnitResearching()
    {
        return _unitResearching;
    }

    public SpellModel getSpellResearching()
    {
        return _spellResearching;
    }

    /// <summary>
    /// Turning research on reports the researched TID, a unit taking precedence over a spell,
    /// together with the planner registered for this lab.
    /// </summary>
    public void setResearching(bool researching)
    {
        _researching = researching;
        if (researching && OnResearchStart != null)
        {
            TID tid = _unitResearching != null ? _unitResearching.TID : _spellResearching.TID;
            OnResearchStart(tid, SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(getTimePlanningID()));
        }
    }

    public bool isResearchingOn()
    {
        return _researching && !_paused;
    }

    public bool isResearchPaused()
    {
        return _paused;
    }

    public bool hasSomethingToResearch()
    {
        return _unitResearching != null || _spellResearching != null;
    }

    public ICommonModel getElementResearching()
    {
        return _unitResearching != null ? (ICommonModel)_unitResearching : _spellResearching;
    }

    public TimePlanner getTimePlannerOnPaused()
    {
        return SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(getTimePlanningID());
    }

    /// <summary>
    /// Sets the stored level to the researched model's level plus one, so a level 2 unit becomes
    /// level 3. It then resets all state, raises OnResearchFinish, and refreshes the GUI buttons if
    /// the lab is selected.
    /// </summary>
    public void finishResearch()
    {
        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo();
        if (_unitResearching != null)
        {
            researchInfo.setLevel(_unitResearching.TID, _unitResearching.Level + 1);
        }
        else if (_spellResearching != null)
        {
            researchInfo.setLevel(_spellResearching.TID, _spellResearching.Level + 1);
        }

        _unitResearching = null;
        _spellResearching = null;
        _researching = false;
        _paused = false;

        if (OnResearchFinish != null)
        {
            OnResearchFinish();
        }
        if (getController().isSelected())
        {
            Singleton<GUIManager>.Instance.resetButtons();
        }
    }

    /// <summary>
    /// Scans the first-level rows of every unit and spell and returns true at the first one that is
    /// researchable now and affordable.
    /// </summary>
    public bool canResearchSomething()
    {
        List<ICommonModel> kinds = new List<ICommonModel>(BaseModel<UnitModel>.getAllExcelRowsFirstLevel());
        kinds.AddRange(BaseModel<SpellModel>.getAllExcelRowsFirstLevel());
        for (int i = 0; i < kinds.Count; i++)
        {
            ICommonModel current = getResearchable(kinds[i].getTID());
            if (current != null && Singleton<Requirements>.Instance.haveEnoughResource(current.getResourceCost(), current.getUpgradeCost()))
            {
                return true;
            }
        }
        return false;
    }

    public ICommonModel getResearchable(TID tid)
    {
        // Nothing can be researched while a research is under way or while the lab itself is
        // upgrading.
        if (_researching || getController().isUpgrading())
        {
            return null;
        }

        int level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
        UnitModel unit = BaseModel<UnitModel>.getByTID(tid, level);
        SpellModel spell = BaseModel<SpellModel>.getByTID(tid, level);
        // A TID resolves to the unit row at the player's level if it shows in the lab, otherwise
        // to such a spell row, otherwise to nothing.
        ICommonModel current = unit != null && unit.showInResearchLab() ? (ICommonModel)unit : spell != null && spell.ShowInResearchLab ? spell : null;
        ICommonModel next = current == null ? null : current.getNextLevel();
        // The current level is offered only if a next level exists whose required level is
        // positive and at most this lab's level. For example, a next level needing 5 qualifies in
        // a level 5 lab but not in a level 4 lab.
        return next != null && next.getTHLevel() > 0 && next.getTHLevel() <= buildingModel.Level ? current : null;
    }

    /// <summary>
    /// Order matters: the model is stored and the timer is registered before setResearching, which
    /// reads both for OnResearchStart.
    /// </summary>
    public void startResearch(ICommonModel current)
    {
        if (current is UnitModel)
        {
            setUnitResearching((UnitModel)current);
        }
        else
        {
            setSpellResearching((SpellModel)current);
        }
        // The cost is deducted by passing the negated upgrade cost for the model's resource.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(current.getResourceCost(), -current.getUpgradeCost());
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(getTimePlanningID(), current.getTotalUpgradeInSec(), new ResearchLabTimeFinish(this));
        setResearching(true);
        Client.sendCmd(current is UnitModel ? CMD.UpgradeUnit : CMD.UpgradeSpell, this, getID().ToString(), current.getTID().ToStringAsInt());
    }

    public void finishResearchNow()
    {
        // The command kind is read here because finishResearch clears the researching model; the
        // planner is unregistered before finishing.
        CMD cmd = _unitResearching != null ? CMD.FinishNowUpgradeUnit : CMD.FinishNowUpgradeSpell;
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(getTimePlanningID());
        finishResearch();
        Client.sendCmd(cmd, this, getID().ToString());
    }

    /// <summary>
    /// Removes the pause hooks added in init while a controller is still present.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (getController() != null)
        {
            getListenersInterface().removeStartUpgradeListener(startUpgrade);
            getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
        }
    }
}
