/*
 * Replay version of the attack HUD. On Awake it finds its text fields and counters by fixed child
 * paths, fills the attacker and defender names and levels from the main player's current replay
 * log, and wires four resource counters to the battle map's attack manager. The speed and
 * replay-again buttons call the same media replay object, and goHome ends the battle before the
 * base class leaves.
 */
using UnityEngine;
using C5;
using TMPro;
using GarnoVik.Replay;
public class ReplayGUIManager : AttackGUIManager {
    [Header("ReplayElements")]
    public TextMeshProUGUI _defenderName;
    public TextMeshProUGUI _defenderLevel;
    public TextMeshProUGUI _attackerName;
    public TextMeshProUGUI _attackerLevel;
    private ReplayLog _replayLog;
    public TextMeshProUGUI _speedButtonText;
    private bool _clickInReplay;

    void Awake () {
        _attackingObjects = transform.Find("AttackingHUD").gameObject;
        
        _timeCounter = _attackingObjects.GetComponentInChildren<TimeCounter>();
        _timeCounter.init();

        _attackingObjects.SetActive(false);
        // These lookups overwrite whatever the public fields held from the inspector, and each
        // path must exist under this object or the GetComponent call on a null result throws.
        _attackerName = transform.Find("HUD/Texts/Attacker/NamePlayerText/Text").GetComponent<TextMeshProUGUI>();
        _attackerLevel = transform.Find("HUD/Texts/Attacker/LevelPlayerText/Text").GetComponent<TextMeshProUGUI>();
        _defenderName = transform.Find("HUD/Texts/Defender/NamePlayerText/Text").GetComponent<TextMeshProUGUI>();
        _defenderLevel = transform.Find("HUD/Texts/Defender/LevelPlayerText/Text").GetComponent<TextMeshProUGUI>();
        _speedButtonText = transform.Find("HUD/Buttons/SpeedButton/Text").GetComponent<TextMeshProUGUI>();
        _preBattleTexts = transform.Find("PreBattle").gameObject;
        init(Singleton<BattleMap>.Instance.getAttackManager());
        registerBattleMapLoaded();
        // Disabling the component stops Unity from calling per-frame methods such as Update on it.
        enabled = false;
    }

    protected override void onBattleMapSceneWasLoadedHandler() {
        register(Singleton<BattleMap>.Instance.getAttackManager());
    }
		
	void init(AttackManager attackManager)
    {
		_replayLog = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaReplay().getReplayLog();
       
        this.attackManager = attackManager;

        _attackerName.text = _replayLog.getAttackerName();
        _attackerLevel.text = _replayLog.getAttackerLevel().ToString();
		_defenderName.text = _replayLog.getDefenderName();
        _defenderLevel.text = _replayLog.getDefenderLevel().ToString();

		transform.Find("HUD/Counters/GoldCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		transform.Find("HUD/Counters/FoodCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		transform.Find("HUD/Counters/GoldCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		transform.Find("HUD/Counters/FoodCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);

		// Re-arms clickInReplayAgain, and nothing else in this class sets the flag back to false.
		_clickInReplay = false;
	}

	public void clickInSpeed () {
		// playFoward returns the new speed factor, so a speed of 2 shows as "X2".
		float speed = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaReplay().playFoward();
		_speedButtonText.text = "X" + speed;
	}

	public void clickInReplayAgain () {
		// Only the first click after init reaches playAgain, so repeated taps restart the replay
		// once at most.
		if (!_clickInReplay) {
			_clickInReplay = true;
			Singleton<DataPersistent> .Instance.getMainPlayer().getReplaySys().getMediaReplay().playAgain();
		}
	}
    public override void goHome()
    {
        // The battle controller's battle is ended before the base class handles leaving.
        Singleton<BattleMap>.Instance.getAttackManager().getBattleController().endTheBattle();
        base.goHome();
    }
}
