/*
 * Drives the battle-scene GUI. On wake it looks up its HUD children, fills the defender name and
 * level, and hooks the treasure and resource counters to the battle map's attack manager. It then
 * waits for the battle map scene to load: only that handler sets which buttons are visible and
 * subscribes to the battle events (stars, destroyed percentage, time, start, end) that feed the
 * star and time counters. The end of a battle schedules the end dialog, and leaving for home or
 * the map removes every subscription first. The star counter, end dialog and unit buttons are
 * injected through setters by their own components.
 */
using System;
using UnityEngine;

public class AttackGUIManager : Singleton<AttackGUIManager>
{
	public CloudsController _clouds;

	/// <summary>
	/// Assigned only through setUnitButtonsManagers; openEndDialog and hideButtonManagers use it
	/// without a null check.
	/// </summary>
	protected UnitsButtonsManager _buttonManagers;

	protected EndDialog _endDialog;

	protected StarsCounter _starCounter;

	protected TimeCounter _timeCounter;

	/// <summary>
	/// The HUD used during the fight; hidden in Awake and turned on by changeToAttackingMode.
	/// </summary>
	protected GameObject _attackingObjects;

    public GUIStandardText _playerNameText;

    public GUIStandardText _playerLevelText;

	public GUIStandardText _treasureAmountText;

	protected AttackManager attackManager;

	protected GameObject _preBattleTexts;

	/// <summary>
	/// Order matters: GetComponentInChildren skips inactive objects by default, so the time counter
	/// is found before its parent is deactivated. The texts must be found before init writes into
	/// them. Disabling the component at the end stops Unity's per-frame callbacks but not the event
	/// handlers.
	/// </summary>
	private void Awake()
	{
		_attackingObjects = base.transform.Find("AttackingHUD").gameObject;
		this._timeCounter = this._attackingObjects.GetComponentInChildren<TimeCounter>();
		this._timeCounter.init();
		this._attackingObjects.SetActive(false);
		_playerNameText = base.transform.Find("HUD/Texts/Defender/NamePlayerText").GetComponent<GUIStandardText>();
		_playerLevelText = base.transform.Find("HUD/Texts/Defender/LevelPlayerText").GetComponent<GUIStandardText>();
		_preBattleTexts = base.transform.Find("PreBattle").gameObject;
		this.init(Singleton<BattleMap>.Instance.getAttackManager());
		this.registerBattleMapLoaded();
		base.enabled = false;
	}

	protected void registerBattleMapLoaded()
	{
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loaded(this.onBattleMapSceneWasLoadedHandler);
	}

    /// <summary>
    /// Fills the defender texts from the battle info and gives each HUD counter the attack manager;
    /// the pre-increments give the three treasure counters slot indexes 0, 1 and 2, which select
    /// the chest each one shows.
    /// </summary>
    private void init(AttackManager attackManager)
    {
        this.attackManager = attackManager;
        BattleInfo battleInfo = attackManager.getBattleController().getBattleInfo();
        _playerNameText.setText(battleInfo.getName());
        _playerLevelText.setText(battleInfo.getLevel().ToString());

        int i = 0;
        base.transform.Find("HUD/Counters/TreasureCounter01").GetComponent<BattleTreasureCounter>().init(attackManager, i);
        base.transform.Find("HUD/Counters/TreasureCounter02").GetComponent<BattleTreasureCounter>().init(attackManager, ++i);
        base.transform.Find("HUD/Counters/TreasureCounter03").GetComponent<BattleTreasureCounter>().init(attackManager, ++i);

        // Each resource counter reads its resource type from its own inspector field, so the same
        // call serves own and enemy gold and food.
        base.transform.Find("HUD/Counters/GoldCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		base.transform.Find("HUD/Counters/FoodCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
        base.transform.Find("HUD/Counters/GoldCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		base.transform.Find("HUD/Counters/FoodCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
    }

    /// <summary>
    /// Battle-event subscription happens only here, called from the scene-loaded handler, not from
    /// Awake.
    /// </summary>
    protected void register(AttackManager attackManager)
	{
		attackManager.getBattleController().OnCurStarsChanged += new StarsChanged(this.updateStarsCounter);
		attackManager.getBattleController().OnCurPercentageDestroyedChanged += new CurPercentageDestroyedChanged(this.updatePercentageDestroyed);
		attackManager.getBattleController().OnTimeChanged += new TimeChanged(this.updateTime);
		attackManager.getBattleController().OnPostEndBattle += new Battle(this.endBattle);
		attackManager.getBattleController().OnStartBattle += new Battle(this.startBattle);


	}

	/// <summary>
	/// Removes handlers by building new delegates; C# delegate equality compares target and method,
	/// so these match the ones added in register.
	/// </summary>
	protected void unRegister(AttackManager attackManager)
	{
		attackManager.getBattleController().OnCurStarsChanged -= new StarsChanged(this.updateStarsCounter);
		attackManager.getBattleController().OnCurPercentageDestroyedChanged -= new CurPercentageDestroyedChanged(this.updatePercentageDestroyed);
		attackManager.getBattleController().OnTimeChanged -= new TimeChanged(this.updateTime);
		attackManager.getBattleController().OnPostEndBattle -= new Battle(this.endBattle);
		attackManager.getBattleController().OnStartBattle -= new Battle(this.startBattle);
	}

	/// <summary>
	/// The scene manager may already be gone during teardown, hence the instance check before
	/// unsubscribing from it.
	/// </summary>
	public void OnDestroy()
	{
		this.unRegister(this.attackManager);
		if (Singleton<SceneManager>.instance != null)
		{
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loaded(this.onBattleMapSceneWasLoadedHandler);
		}
	}

	public void updateStarsCounter(int stars, float currentDestroyed)
	{
		this._starCounter.updateData(stars, currentDestroyed);
	}

	public void updateStarsCounter(int stars, int inc)
	{
		this._starCounter.updateStars(stars);
	}

	public void updatePercentageDestroyed(float currentDestroyed)
	{
		this._starCounter.updatePercentageDestroyed(currentDestroyed);
	}

	/// <summary>
	/// Hides the four top-level GUI groups by name so that only the end dialog remains visible
	/// after openEndDialog.
	/// </summary>
	private void disableAllGUI()
	{
		base.transform.Find("AttackingHUD").gameObject.SetActive(false);
		base.transform.Find("HUD").gameObject.SetActive(false);
		base.transform.Find("UnitsButtonsManager").gameObject.SetActive(false);
		base.transform.Find("PreBattle").gameObject.SetActive(false);
	}

	public void clickInEndBattleHUD()
	{
		this.attackManager.getBattleController().endTheBattle();
	}

	/// <summary>
	/// Runs on the battle's post-end event; the end dialog opens through a time planner with a 1.0
	/// duration rather than at once.
	/// </summary>
	private void endBattle()
	{
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1.0, new InvokeTimeFinish(this.openEndDialog), 1f);
	}

	/// <summary>
	/// Sends the scout units back toward the player's base before loading the home scene and then
	/// the big map.
	/// </summary>
	public void clickMapButtonHUD()
	{
		AvaliableUnitsForScoutSys scoutAvaliableUnitsSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys();
		scoutAvaliableUnitsSys.sendUnitMoveToMyBase(null, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.MoveOnFinishScout);
		Singleton<SceneManager>.Instance.loadHomeThenBigMapScene();
	}

	/// <summary>
	/// Requires setEndDialog and setUnitButtonsManagers to have run; the dialog's data is refreshed
	/// before it is shown.
	/// </summary>
	public void openEndDialog()
	{
		this.disableAllGUI();
        _endDialog.updateData();
		this._endDialog.show(true);
		this._buttonManagers.hide();
	}

	/// <summary>
	/// Unsubscribes from battle events and scene loads before switching scenes, so no handler of
	/// this instance is called during or after the switch.
	/// </summary>
	public virtual void goHome()
	{
		this.unRegister(this.attackManager);
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loaded(this.onBattleMapSceneWasLoadedHandler);
		Singleton<SceneManager>.Instance.loadMainPlayerGameState();
	}

	public void returnMap()
	{
        this.unRegister(this.attackManager);
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loaded(this.onBattleMapSceneWasLoadedHandler);
		Singleton<SceneManager>.Instance.loadHomeThenBigMapScene();
	}

	public void hideButtonManagers()
	{
		this._buttonManagers.hide();
	}

	/// <summary>
	/// The fight HUD is shown only when no GameObject named TutorialDirector exists; the pre-battle
	/// texts are hidden in either case.
	/// </summary>
	private void changeToAttackingMode()
	{
		GameObject gameObject = GameObject.Find("TutorialDirector");
		if (gameObject == null)
		{
			this._attackingObjects.SetActive(true);
		}
		this._preBattleTexts.SetActive(false);
	}

	public void startBattle()
	{
		this.changeToAttackingMode();
	}

	public void updateTime(int elapsedTime)
	{
        this._timeCounter.updateTime(elapsedTime);
	}

	public void setEndDialog(EndDialog endDialog)
	{
		this._endDialog = endDialog;
	}

	public void setUnitButtonsManagers(UnitsButtonsManager buttonsManagers)
	{
		this._buttonManagers = buttonsManagers;
	}

	public void setStarCounter(StarsCounter starCounter)
	{
		this._starCounter = starCounter;
	}

	public void setTimeCounter(TimeCounter timeCounter)
	{
		this._timeCounter = timeCounter;
	}

    public void setPlayerName(string playerName)
    {
        _playerNameText.setText(playerName);
    }

    public void setPlayerLevel(string level)
    {
        _playerLevelText.setText(level);
    }

    public void clickInFindAnotherUser()
	{
	}

    /// <summary>
    /// Mana and spells show only in an attack or replay when the player has a spell house. The star
    /// counter and end battle button show in an attack or replay, and the map button shows only
    /// when scouting.
    /// </summary>
    protected virtual void onBattleMapSceneWasLoadedHandler()
    {
        AvaliableManaForAttackSys avaliableManaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
		bool isSpellHouse = avaliableManaSys.hasSpellHouse();

        bool isScout = Singleton<SceneManager>.Instance.isScout();
        bool nonScoutAttackOrReplay = Singleton<SceneManager>.Instance.isAttackOrReplay();

        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("SendArmyButton"), isScout);
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("ManaCounter"), nonScoutAttackOrReplay && isSpellHouse);
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("Spells"), nonScoutAttackOrReplay && isSpellHouse);
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("MapButton"), isScout);
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("StarCounter"), nonScoutAttackOrReplay);

        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("SendArmyButton"), false);
		SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("EndBattleButton"), nonScoutAttackOrReplay);
        // The defender name is rewritten from the battle info when scouting and in an attack or
        // replay.
        if (isScout == true || nonScoutAttackOrReplay == true)
        {
            BattleInfo battleInfo = attackManager.getBattleController().getBattleInfo();
            _playerNameText.setText(battleInfo.getName());
        }

        // Subscribing last means battle events reach the HUD only after its visibility has been
        // set.
        this.register(Singleton<BattleMap>.Instance.getAttackManager());
    }
}
