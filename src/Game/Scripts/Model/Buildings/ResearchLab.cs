/*
 * Tracks the one unit or spell being researched in the lab, along with its running and paused
 * state, and tells listeners about start, pause and finish. In the village, init hooks scene
 * loading and the lab's own upgrade events: upgrading the lab pauses an ongoing research, and
 * finishing the upgrade resumes it. finishResearch raises the player's research level for the
 * element and clears the state; ResearchLabTimeFinish calls it when the time planner completes.
 * canResearchSomething scans the unit and spell tables for an affordable next level that this lab
 * can handle.
 */
using System.Collections.Generic;

/// <summary>
/// The building where units and spells are researched to their next level, one at a time.
/// </summary>
public class ResearchLab : Building
{
    public delegate void ListenersDependencies();
    public delegate void TimePlannerDelegate(TID tid, TimePlanner timePlanner);
    public delegate void BoolDelegate(bool value);
    public delegate void EmptyDelegate();

    public event ListenersDependencies OnRegisterListenersHandler;
    public event ListenersDependencies OnUnRegisterListenersHandler;
    public event TimePlannerDelegate OnResearchStart;
    public event BoolDelegate OnResearchPause;
    public event EmptyDelegate OnResearchFinish;

    private UnitModel _unitResearching;
    private SpellModel _spellResearching;
    private bool _researching;
    private bool _paused;

    public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id)
    {
        bool result = base.init(world, buildingModel, team, cell, level, id);

        // Scene and upgrade hooks are added only when the scene is the village, and OnDestroy
        // removes them.
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
            getListenersInterface().addStartUpgradeListener(startUpgrade);
            getListenersInterface().addFinishUpgradeListener(finishUpgrade);
        }

        return result;
    }

    private void onBattleMapSceneWasLoaded()
    {
        if (Singleton<SceneManager>.Instance.isVillage() && OnRegisterListenersHandler != null)
        {
            // Raised after a battle-map scene has loaded while still in the village, so listeners
            // can attach.
            OnRegisterListenersHandler();
        }
    }

    private void onMapSceneStartLoading(IScene oldScene, IScene curScene)
    {
        if (OnUnRegisterListenersHandler != null)
        {
            // Raised whenever any map scene starts loading, so listeners can detach first.
            OnUnRegisterListenersHandler();
        }
    }

    private void startUpgrade()
    {
        if (_researching)
        {
            // Only a running research is paused; with none running, an upgrade leaves the state
            // untouched.
            _paused = true;
            if (OnResearchPause != null)
            {
                OnResearchPause(true);
            }
        }
    }

    private void finishUpgrade(bool ok)
    {
        // Research resumes whether or not the upgrade succeeded.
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
        // The building ID doubles as the key of its time planner in GlobalTimePlanner.
        return getID();
    }

    public void setUnitResearching(UnitModel unitModel)
    {
        _unitResearching = unitModel;
        // Setting one element clears the other, so these setters leave at most one of the two set.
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

    public void setResearching(bool researching)
    {
        _researching = researching;
        if (researching && OnResearchStart != null)
        {
            // When a listener is attached, setUnitResearching or setSpellResearching must be
            // called first, since the spell is read whenever no unit is set.
            TID tid = _unitResearching != null ? _unitResearching.TID : _spellResearching.TID;
            OnResearchStart(tid, SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(getTimePlanningID()));
        }
    }

    public bool isResearchingOn()
    {
        // Returns false while paused, even though _researching stays true.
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
    /// The research time is over: the unit or spell goes up one level.
    /// </summary>
    public void finishResearch()
    {
        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo();
        if (_unitResearching != null)
        {
            // Stores the model's level plus one, so a unit model at level 2 becomes level 3 in
            // ResearchInfo.
            researchInfo.setLevel(_unitResearching.TID, _unitResearching.Level + 1);
        }
        else if (_spellResearching != null)
        {
            researchInfo.setLevel(_spellResearching.TID, _spellResearching.Level + 1);
        }

        // Everything is cleared before OnResearchFinish is raised, so listeners see an idle lab.
        _unitResearching = null;
        _spellResearching = null;
        _researching = false;
        _paused = false;

        if (OnResearchFinish != null)
        {
            OnResearchFinish();
        }
    }

    public bool canResearchSomething()
    {
        if (_researching)
        {
            // Nothing new can start while a research is set, whether it is running or paused.
            return false;
        }

        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo();
        int labLevel = buildingModel.Level;
        Requirements requirements = Singleton<Requirements>.Instance;

        IList<UnitModel> units = BaseModel<UnitModel>.getAllExcelRows();
        for (int i = 0; i < units.Count; i++)
        {
            UnitModel unit = units[i];
            int curLevel = researchInfo.getLevel(unit.TID);
            // The tables hold one row per level. A row qualifies only if it is the level right
            // after the player's current one and needs a lab level above zero but not above this
            // lab's. For example, with current level 2 and lab level 4, the level-3 row with
            // ResearchLabLevel 3 qualifies.
            if (unit.Level != curLevel + 1 || unit.ResearchLabLevel <= 0 || unit.ResearchLabLevel > labLevel)
            {
                continue;
            }
            UnitModel current = BaseModel<UnitModel>.getByTID(unit.TID, curLevel);
            // The cost checked is the upgrade cost and resource from the current-level row, with
            // its text upper-cased so it parses as an EResource. If there is no row for the
            // current level, the unit is skipped.
            if (current != null && requirements.haveEnoughResource(ParseUtils.parseEnum<EResource>(current.UpgradeResource.ToUpper(), string.Empty), current.UpgradeCost))
            {
                return true;
            }
        }

        IList<SpellModel> spells = BaseModel<SpellModel>.getAllExcelRows();
        for (int i = 0; i < spells.Count; i++)
        {
            SpellModel spell = spells[i];
            // Spells hidden from the research lab are never offered.
            if (!spell.ShowInResearchLab)
            {
                continue;
            }
            int curLevel = researchInfo.getLevel(spell.TID);
            // Same level and lab checks as for units, using LaboratoryLevel instead.
            if (spell.Level != curLevel + 1 || spell.LaboratoryLevel <= 0 || spell.LaboratoryLevel > labLevel)
            {
                continue;
            }
            SpellModel current = BaseModel<SpellModel>.getByTID(spell.TID, curLevel);
            if (current != null && requirements.haveEnoughResource(ParseUtils.parseEnum<EResource>(current.UpgradeResource.ToUpper(), string.Empty), current.UpgradeCost))
            {
                return true;
            }
        }

        return false;
    }

    private void OnDestroy()
    {
        // Unhooks only if SceneManager still has an instance.
        if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        }
        if (getController() != null)
        {
            getListenersInterface().removeStartUpgradeListener(startUpgrade);
            getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
        }
    }
}
