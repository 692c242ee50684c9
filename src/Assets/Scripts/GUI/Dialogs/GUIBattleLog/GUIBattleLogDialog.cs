/*
 * This dialog shows the main player's replay logs in two tabs, attack and defense, with a detail
 * panel for the selected log. Opening the dialog always starts on the defense tab. The tab switch
 * fills the left list, selects its first row, and that row's log fills the right panel: opponent,
 * stars, damage, loot, and the units and spells used. Opening the defense tab moves NotSeen logs
 * to Seen and recounts the badge on the scene's battle-log button, which counts defender logs in
 * Alert or NotSeen. _lastTab uses SIZE as "no tab open", which forces the next tab switch to
 * rebuild.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GarnoVik;
using GarnoVik.Replay;
using UnityEngine.UI;
using TMPro;


public class GUIBattleLogDialog : GUIDialog
{

    public GUIBattleLogElement _battleLogElemntPrefab;
    public GUIBattleLogUnitUsed _battleLogUnitPrefab;
    public enum EBattleLogTab
    {
        ATTACK,
        DEFENSE,
        SIZE
    };

    /// <summary>
    /// Only ATTACK and DEFENSE get entries, so lookups with SIZE fail ContainsKey and are skipped.
    /// </summary>
    private Dictionary<EBattleLogTab, Image> _tabsImagesByType;
    private Dictionary<EBattleLogTab, UIList> _tabsByType;
   



    private EBattleLogTab _tabOpen;

    //Right Data
    private TextMeshProUGUI _playerName;
    private TextMeshProUGUI _levelAmount;
    private GameObject[] _stars;
    private TextMeshProUGUI _damage;
    private UIList _unitList;
    private UIList _spellList;


    private TextMeshProUGUI _goldAmount;
    private TextMeshProUGUI _foodAmount;

    private GameObject _dataRight;
    private GameObject _noDataLeft;
    private GameObject _noDataRight;

    private GameObject _currentList;
    private EBattleLogTab _lastTab;

    private GUIBattleLogElement _lastSelected;
    private List<GUIBattleLogElement> _allBattleLog;
    /// <summary>
    /// Holds the unit and spell entries spawned for the right panel, so they can be destroyed
    /// before the next log is shown.
    /// </summary>
    private List<GameObject> _toDelete;

    private GameObject _notificationBadge;
    private TextMeshProUGUI _notificationBadgeText;

    private GameObject _buttonNotificationBadge;
    private TextMeshProUGUI _buttonNotificationBadgeText;

    private CanvasGroup _currentCanvas;

    /// <summary>
    /// Blocks a second replay download while the dialog is open; updateData resets it.
    /// </summary>
    private bool _alreadyClickInView;

    protected override void Awake()
    {
        base.Awake();

        _noDataRight = transform.Find("Dialog/Content/Common/RightContaint/NoData").gameObject;
        _dataRight = transform.Find("Dialog/Content/Common/RightContaint/Data").gameObject;
        _dataRight.SetActive(false);
        _playerName = transform.Find("Dialog/Content/Common/RightContaint/Data/PlayerName").GetComponent<TextMeshProUGUI>();

        _levelAmount = transform.Find("Dialog/Content/Common/RightContaint/Data/ExpCounter/Text").GetComponent<TextMeshProUGUI>();
        _damage = transform.Find("Dialog/Content/Common/RightContaint/Data/DamageBg/DamagePercentage").GetComponent<TextMeshProUGUI>();
        GameObject star1 = transform.Find("Dialog/Content/Common/RightContaint/Data/DamageBg/DamageStars/star01").gameObject;
        GameObject star2 = transform.Find("Dialog/Content/Common/RightContaint/Data/DamageBg/DamageStars/star02").gameObject;
        GameObject star3 = transform.Find("Dialog/Content/Common/RightContaint/Data/DamageBg/DamageStars/star03").gameObject;
        _stars = new GameObject[3];
        _stars[0] = star1;
        _stars[1] = star2;
        _stars[2] = star3;


        _goldAmount = transform.Find("Dialog/Content/Common/RightContaint/Data/Resources/GoldAmount").GetComponent<TextMeshProUGUI>();
        _foodAmount = transform.Find("Dialog/Content/Common/RightContaint/Data/Resources/FoodAmount").GetComponent<TextMeshProUGUI>();
        _spellList = transform.Find("Dialog/Content/Common/RightContaint/Data/SpellList").GetComponent<UIList>();
        _unitList = transform.Find("Dialog/Content/Common/RightContaint/Data/UnitList").GetComponent<UIList>();

        _noDataLeft = transform.Find("Dialog/Content/Common/LeftContaint/NoData").gameObject;

        _tabsByType = new Dictionary<EBattleLogTab, UIList>();
        _tabsImagesByType = new Dictionary<EBattleLogTab, Image>();

        UIList list = transform.Find("Dialog/Content/Common/LeftContaint/ScrollAttack/List").GetComponent<UIList>();
        _tabsByType.Add(EBattleLogTab.ATTACK, list);
        // Both scroll areas start hidden; generateList activates only the one being shown.
        list.transform.parent.gameObject.SetActive(false);
        Image tabImage = transform.Find("Dialog/Content/Tabs/AttackTab/Image").GetComponent<Image>();
        _tabsImagesByType.Add(EBattleLogTab.ATTACK, tabImage);

        list = transform.Find("Dialog/Content/Common/LeftContaint/ScrollDefense/List").GetComponent<UIList>();
        _tabsByType.Add(EBattleLogTab.DEFENSE, list);
        list.transform.parent.gameObject.SetActive(false);
        tabImage = transform.Find("Dialog/Content/Tabs/DefenseTab/Image").GetComponent<Image>();
        _tabsImagesByType.Add(EBattleLogTab.DEFENSE, tabImage);

        _toDelete = new List<GameObject>();
        _allBattleLog = new List<GUIBattleLogElement>();

        _lastTab = EBattleLogTab.SIZE;

        // The badge lives on a button outside this dialog, found by name across the scene.
        Transform buttonBattleLog = GameObject.Find("BattleLogButton").transform;
        _buttonNotificationBadge = buttonBattleLog.Find("NotificationBadge").gameObject;
        _buttonNotificationBadgeText = buttonBattleLog.Find("NotificationText").GetComponent<TextMeshProUGUI>();

 

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += handleOnBattleMapSceneWasLoaded;
    }
    private void handleOnBattleMapSceneWasLoaded()
    {
        checkNotificationBadge();
    }

    public override void updateData()
    {
        base.updateData();

        // While the dialog is shown, its list canvas ignores parent canvas groups; hide turns this
        // off again.
        if (_currentCanvas != null)  _currentCanvas.ignoreParentGroups = true;

        // Greys the previously open tab and resets _lastTab to SIZE, so clickInDefenseTab below is
        // not skipped by updateLeftData's same-tab check.
        if (_tabsImagesByType.ContainsKey(_lastTab))
            _tabsImagesByType[_lastTab].color = UnityEngine.Color.gray;
        _lastTab = EBattleLogTab.SIZE;

        clickInDefenseTab();

        _alreadyClickInView = false;
    }

    void updateLeftData(EBattleLogTab eBattleLogTab)
    {
        // Re-clicking the open tab does nothing, which keeps the current selection.
        if (_lastTab == eBattleLogTab)
        {
            return;
        }

        if (_tabsImagesByType.ContainsKey(_lastTab))
            _tabsImagesByType[_lastTab].color = UnityEngine.Color.gray;

        _lastTab = eBattleLogTab;
        if (_tabsImagesByType.ContainsKey(_lastTab))
            _tabsImagesByType[_lastTab].color = UnityEngine.Color.white;

        resetState();

        IList<IShortReplayLog> replays = null;
        if (eBattleLogTab == EBattleLogTab.ATTACK)
        {
            replays = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getAttackReplaysLog();
        }
        else if (eBattleLogTab == EBattleLogTab.DEFENSE)
        {
            replays = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();
        }

        

        // A non-empty tab auto-selects child 0, which is the last entry of the replay list because
        // generateList adds rows in reverse.
        if (replays != null && replays.Count > 0)
        {   
            _noDataLeft.SetActive(false);
            generateList(eBattleLogTab, replays);

            clickInReplayElement(_tabsByType[eBattleLogTab].transform.GetChild(0).GetComponent<GUIBattleLogElement>());
        }
        else
        {
            _noDataLeft.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the tab's scroll area and scrolls it to the top (1 is the top of a vertical
    /// ScrollRect).
    /// </summary>
    void generateList(EBattleLogTab tab, IList<IShortReplayLog> list)
    {

        UIList scroll = _tabsByType[tab];
        _currentList = scroll.transform.parent.gameObject;
        _currentList.SetActive(true);
        _currentCanvas = _currentList.GetComponentInParent<CanvasGroup>();
        scroll.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1f;
        // If the row count already matches the log count, the existing rows are reused and only
        // their time-ago labels are refreshed. A tab whose log count has not changed therefore
        // keeps its rows as they were.
        if (scroll.transform.childCount == list.Count)
            { 
            _allBattleLog.Clear();
            foreach (Transform child in scroll.transform) _allBattleLog.Add(child.GetComponent<GUIBattleLogElement>());
            updateAllTimes();
            return;
        }

        _allBattleLog.Clear();
        // Destroy only takes effect at the end of the frame, so each child is unparented first.
        // This drops childCount immediately and keeps dying rows out of Reposition.
        for (int i = scroll.transform.childCount - 1; i >= 0; i--)
        {
            Transform t = scroll.transform.GetChild(i);
            t.SetParent(null);
            GameObject.Destroy(t.gameObject);
        }

        // Rows are added from the last log to the first. For example, logs [A, B, C] appear as C,
        // B, A.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            generateElement(scroll.transform, list[i]);
        }

        scroll.transform.parent.gameObject.SetActive(true);

        scroll.Reposition();
        scroll.resize();

    }

    private void generateElement(Transform parent, IShortReplayLog log)
    {
        GUIBattleLogElement elem = Instantiate(_battleLogElemntPrefab);
        elem.init(this);
        elem.updateData(log);
        elem.transform.SetParent(parent);
        elem.transform.localScale = Vector3.one;
        // Tracked for updateAllTimes when the rows are reused later.
        _allBattleLog.Add(elem);
    }


    public void updateRightData(IShortReplayLog log)
    {
        _noDataRight.SetActive(false);
        _dataRight.SetActive(true);

        // Shows the opponent. A defense log names the attacker, and an attack log names the
        // defender.
        if (!log.isAttackReplay())
        {
            _playerName.text = log.getAttackerName();
            _levelAmount.text = log.getAttackerLevel().ToString();
        }
        else
        {
            _playerName.text = log.getDefenderName();
            _levelAmount.text = log.getDefenderLevel().ToString();
        }

        // Star thresholds come from global settings and are compared against the battle percentage
        // as a fraction. The third star needs the full 1.0.
        float oneStarP = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR").FloatValue;
        float twoStarP = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR").FloatValue;

        _stars[0].gameObject.SetActive(false);
        _stars[1].gameObject.SetActive(false);
        _stars[2].gameObject.SetActive(false);
        // Each star is checked on its own, so a log can light a later star without an earlier one
        // if the settings are out of order.
        if (log.getBattlePercentage() >= oneStarP)
        {
            _stars[0].gameObject.SetActive(true);
        }
        if (log.getBattlePercentage() >= twoStarP)
        {
            _stars[1].gameObject.SetActive(true);
        }
        if (log.getBattlePercentage() >= 1f)
        {
            _stars[2].gameObject.SetActive(true);
        }

        // The fraction is printed as a percent; for example, 0.75 shows "75%".
        _damage.text = ((log.getBattlePercentage()) * 100).ToString() + "%";

        _goldAmount.text = log.getGold().ToString();

        _foodAmount.text = log.getFood().ToString();

        // Clears the entries spawned for the previously shown log before adding the new ones.
        foreach (GameObject g in _toDelete)
        {
            g.transform.SetParent(null);
            Destroy(g);
        }
        _toDelete.Clear();

        GUIBattleLogUnitUsed spawn = null;
        foreach (BattleItem battleItem in log.getBattleItems())
        {

            // Spells are always listed, with a count of 0. Units are listed only when more than
            // zero were spawned, and everything else is skipped.
            if(battleItem.model is SpellModel) {
                spawn = Instantiate(_battleLogUnitPrefab);
                spawn.init(battleItem.model, 0);
                spawn.transform.SetParent(_spellList.transform);
           }
            else if (battleItem.spawn > 0)
            {
                spawn = Instantiate(_battleLogUnitPrefab);
                spawn.init(battleItem.model, battleItem.spawn);
                spawn.transform.SetParent(_unitList.transform);
            } else
            {
                continue;
            }


            spawn.transform.localScale = Vector3.one;
            _toDelete.Add(spawn.gameObject);
        }

        _spellList.Reposition(true);
        _unitList.Reposition(true);
    }

    private void updateAllTimes()
    {
        // Refreshes each row's time-ago label without rebuilding the rows.
        for (int i = _allBattleLog.Count -1; i >= 0; i--)
        {
            _allBattleLog[i].updateTimeAgo();
        }
    }


    public override void hide()
    {
        // Undoes the canvas-group override set in updateData before closing.
        if (_currentCanvas != null) _currentCanvas.ignoreParentGroups = false;
        _GUIManager.hideDialog();
        base.hide();
    }

    
    /// <summary>
    /// Prepares for a tab switch by hiding the old list, showing the empty right panel, and
    /// clearing the selection.
    /// </summary>
    private void resetState()
    {
        if (_currentList != null)
        {
         _currentList.SetActive(false);
        }

      

        if (_dataRight.activeSelf)
        {
            _dataRight.SetActive(false);
            _noDataRight.SetActive(true);
        }

        if (_lastSelected != null)
        {
            _lastSelected.setSelected(false);
            _lastSelected = null;
        }
    }


    public void clickInReplayElement(GUIBattleLogElement log)
    {
        if (_lastSelected != null)
        {
            // Clicking the row that is already selected changes nothing.
            if (_lastSelected == log)
            {
                return;
            }
            _lastSelected.setSelected(false);
        }

        updateRightData(log.getLog());

        _lastSelected = log;
        _lastSelected.setSelected(true);

    }

    

    public void clickInAttackTab()
    {
        updateLeftData(EBattleLogTab.ATTACK);
    }

    public void clickInDefenseTab()
    {
        // Opening the defense tab counts as viewing it, so NotSeen logs become Seen. Alert logs
        // are left as they are and still count toward the badge.
        Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().setAllReplaysState(ReplayLog.State.NotSeen, ReplayLog.State.Seen);
        checkNotificationBadge();
        updateLeftData(EBattleLogTab.DEFENSE);
    }


    public void clickViewReplay()
    {
        if (!_alreadyClickInView)
        {
            // Downloads and plays the replay of the selected row, then closes. This relies on a
            // row having been selected.
            Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(_lastSelected.getLog().getReplayID());
            _alreadyClickInView = true;
            hide();
        }

    }

    public void clickShare()
    {
        Debug.Log("clickShare");
    }

    void OnDisable()
    {
        base.OnDisable();

        // OnDisable can run before Awake has built the dictionaries; the null check covers that.
        if(_tabsByType == null)
        {
            return;
        }
        UIList list;
        _tabsByType.TryGetValue(EBattleLogTab.ATTACK, out list);
       if( list != null)
        { 
            // Only the attack tab's rows are destroyed here, so that tab is rebuilt the next time
            // it opens. Defense rows are kept for reuse when their count still matches.
            foreach (Transform t in list.transform)
            {
                Destroy(t.gameObject);
            }
       }
    }

    void checkNotificationBadge()
    {
        int unseenCount = 0;
        IList<IShortReplayLog> defendReplayLog = null;
        defendReplayLog = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();

        for(int i =0; i < defendReplayLog.Count;i++)
        {
            // Alert and NotSeen logs both count as unseen; for example, 2 Alert and 1 NotSeen show
            // "3".
            if (defendReplayLog[i].getState() == ReplayLog.State.Alert || defendReplayLog[i].getState() == ReplayLog.State.NotSeen) {
                unseenCount += 1;
            }
        }

        if(unseenCount > 0)
        {
            if (!_buttonNotificationBadge.activeSelf)
            {
                _buttonNotificationBadge.SetActive(true);
            }
            if (!_buttonNotificationBadgeText.gameObject.activeSelf)
            {
                _buttonNotificationBadgeText.gameObject.SetActive(true);
            }

            _buttonNotificationBadgeText.text = unseenCount.ToString();   
        } else
        {
            if (_buttonNotificationBadge.activeSelf)
            {
                _buttonNotificationBadge.SetActive(false);
            }
            if (_buttonNotificationBadgeText.gameObject.activeSelf)
            {
                _buttonNotificationBadgeText.gameObject.SetActive(false);
            }
        }
    }

    protected void OnDestroy()
    {
        // The SceneManager singleton may already be gone during teardown, so the unsubscribe is
        // guarded.
        if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoaded;
        }
    }
}
