/*
 * One row of a battle log list, showing for a replay summary the opponent name, victory or defeat
 * on a green or red background, the time ago, gold, food and up to three stars. init must run
 * before updateData, because it caches the child components by path. init also stores the owning
 * dialog, which may be null. Clicks forward to that dialog, which then calls setSelected, and the
 * time label can be refreshed on its own through updateTimeAgo.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik.Replay;
using UnityEngine.UI;
using TMPro;


public class GUIBattleLogElement : MonoBehaviour
{
    private GUIBattleLogDialog _parent;
    private IShortReplayLog _log;
    private Image _selection;


    Image _backGround;
    TextMeshProUGUI _playerName;
    TextMeshProUGUI _battleResult;
    TextMeshProUGUI _time;

    Image[] _starts;

    TextMeshProUGUI _goldAmount;
    TextMeshProUGUI _foodAmount;



    public void init(GUIBattleLogDialog parent)
    {
        _parent = parent;
        // The root Image doubles as the selection highlight toggled by setSelected.
        _selection = GetComponent<Image>();

        _backGround = transform.Find("Containt/Background").GetComponent<Image>();
        _playerName = transform.Find("Containt/PlayerNameText").GetComponent<TextMeshProUGUI>();
        _battleResult = transform.Find("Containt/BattleResult").GetComponent<TextMeshProUGUI>();

        _time = transform.Find("Containt/Time").GetComponent<TextMeshProUGUI>();

        _starts = new Image[3];
        _starts[0] = transform.Find("Containt/Stars/Stars01").GetComponent<Image>();
        _starts[1] = transform.Find("Containt/Stars/Stars02").GetComponent<Image>();
        _starts[2] = transform.Find("Containt/Stars/Stars03").GetComponent<Image>();

        _goldAmount = transform.Find("Containt/GoldAmount").GetComponent<TextMeshProUGUI>();
        _foodAmount = transform.Find("Containt/FoodAmount").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(IShortReplayLog log)
    {
        _log = log;

       
        string backKey = null;
        if (_log.isVictory())
        {
            backKey = "gui_green_replay_back";
            _battleResult.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_VICTORY);
        }
        else
        {
            backKey = "gui_red_replay_back";
            _battleResult.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_DEFEAT);
        }
        _backGround.sprite = SpriteCache.Instance.getGUISprite(backKey);

        // Shows the opponent: the attacker on defense replays, the defender on attack replays.
        if (!log.isAttackReplay())
        {
            _playerName.text = log.getAttackerName();
        }
        else
        {
            _playerName.text = log.getDefenderName();
        }

        updateTimeAgo();

        _goldAmount.text = _log.getGold().ToString();
        _foodAmount.text = _log.getFood().ToString();

        // Uses the same star thresholds as the dialog's right panel, so a row and its detail panel
        // light the same number of stars.
        float oneStarP = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR").FloatValue;
        float twoStarP = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR").FloatValue;

        _starts[0].gameObject.SetActive(false);
        _starts[1].gameObject.SetActive(false);
        _starts[2].gameObject.SetActive(false);
        if (_log.getBattlePercentage() >= oneStarP)
        {
            _starts[0].gameObject.SetActive(true);
        }
        if (_log.getBattlePercentage() >= twoStarP)
        {
            _starts[1].gameObject.SetActive(true);
        }
        if (_log.getBattlePercentage() >= 1f)
        {
            _starts[2].gameObject.SetActive(true);
        }


        // Every refresh leaves the row unselected; the dialog re-highlights its choice afterwards
        // through clickInReplayElement.
        setSelected(false);

    }

    public void updateTimeAgo ()
    {
        string t = TimeUtils.getTimeString(_log.getBattleTimeAgo(), false, 2);

        // Substitutes the formatted duration for the <current> token in the localized time-ago
        // text.
        KeyValuePair<string, string> replace = new KeyValuePair<string, string>("<current>", t);
        _time.text = TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_TIME_AGO, replace);
    }

    public IShortReplayLog getLog()
    {
        return _log;
    }

    public void clickInElement()
    {
        // Rows built with a null parent, as in the alert dialog, ignore clicks.
        if (_parent != null)
        {
            _parent.clickInReplayElement(this);
        }
    }

    public void setSelected(bool selected)
    {
        if (selected)
        {
            _selection.color = Color.white;
        }
        else
        {
            // A fully transparent color hides the highlight without deactivating the Image.
            _selection.color = UnityEngine.Color.clear;
        }
    }


}
