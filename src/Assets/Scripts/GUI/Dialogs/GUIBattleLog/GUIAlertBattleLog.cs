/*
 * On the first battle-map scene load, this dialog opens if any defender replay log is in the Alert
 * state and hides otherwise. When shown, it lists only those Alert logs as rows that cannot be
 * clicked. Pressing OK moves every Alert log to NotSeen and closes the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarnoVik;
using GarnoVik.Replay;
using UnityEngine.UI;
using TMPro;


/*
 * Show by first time when we do engage
 */
public class GUIAlertBattleLog : GUIDialog
{

    public GUIBattleLogElement _battleLogElemntPrefab;
    private Image _mainImage;
    private UIList _list;
    private List<IShortReplayLog> _elementShowing;

    protected override void Awake()
    {
        base.Awake();
        _mainImage = transform.Find("Dialog/Content/MainImage").GetComponent<Image>();
        _list = transform.Find("Dialog/Content/ListContainer/Scroll/List").GetComponent<UIList>();

        // The handler unsubscribes itself, so the check runs only on the first battle-map load
        // after Awake.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += handleOnBattleMapSceneWasLoaded;
    }

    private void handleOnBattleMapSceneWasLoaded()
    {
        if(checkIfNewAttacks())
        {
            show();
        } else
        {
            // Passing 0 to hide appears to close the dialog immediately, without a transition.
            hide (0);
        }
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoaded;
    }


    /// <summary>
    /// Returns true at the first defender log in Alert; an empty log list returns false.
    /// </summary>
    bool checkIfNewAttacks()
    {
        IList<IShortReplayLog> defendReplayLog = null;
        defendReplayLog = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();

        for (int i = 0; i < defendReplayLog.Count; i++)
        {
            if (defendReplayLog[i].getState() == ReplayLog.State.Alert)
            {
                return true;
            }
        }

        return false;
    }
    

    public override void updateData()
    {
        updateImage();
        generateList();
    }

    void updateImage()
    {

    }

    /// <summary>
    /// Adds one row per Alert log, in log order, and records each shown log in _elementShowing.
    /// </summary>
    void generateList()
    {

        _elementShowing = new List<IShortReplayLog>();

        IList<IShortReplayLog> defendReplayLog = null;
        defendReplayLog = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();

        for (int i = 0; i < defendReplayLog.Count; i++)
        {
            if (defendReplayLog[i].getState() != ReplayLog.State.Alert)
                continue;

            generateElement(_list.transform, defendReplayLog[i]);

            _elementShowing.Add(defendReplayLog[i]);

        }


        _list.Reposition();
        _list.resize();

    }

    private void generateElement(Transform parent, IShortReplayLog log)
    {
        GUIBattleLogElement elem = Instantiate(_battleLogElemntPrefab);
        // No owning dialog is passed, and the button is disabled below, so rows here are
        // display-only and can't be selected.
        elem.init(null);
        elem.updateData(log);
        elem.transform.SetParent(parent);
        elem.transform.localScale = Vector3.one;
        elem.GetComponent<UIButton>().interactable = false;
    }

    public void clickInOk()
    {
        
        // Alert logs become NotSeen, so this dialog won't show them again, but the battle-log
        // badge still counts them until the defense tab marks them Seen.
        Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().setAllReplaysState(ReplayLog.State.Alert, ReplayLog.State.NotSeen);
        hide();
    }
}
