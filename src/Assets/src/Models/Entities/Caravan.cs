/*
 * Drives one caravan on the battle map from spawn to removal. init must run first: it caches the
 * transform, sprite and timer display used by the two init*Caravan setters and Update. Either
 * setter registers an expiry planner that asks the player's caravan manager to remove this caravan
 * by slot index. Update slides the caravan in after a delay. Once destroy flags removal and no
 * popup is open, Update fades it out and destroys the game object. Collection events are raised
 * here for listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik.Game;
using System;

public class Caravan : BattleMapGameEntity {
    #region Delegates
	public delegate void CaravanDestroy();
	public delegate void CaravanFinishMovement();
    public delegate void CaravanCollect(EResource res, int value);
    public delegate void CaravanCollectFinish();
    #endregion

    #region Events
	public event CaravanDestroy OnDestroy;
    public event CaravanCollectFinish OnFinishMovement;
    public event CaravanCollectFinish OnFinishCollect;
    public event CaravanCollect OnCollect;
    #endregion

    #region Fields
    /// <summary>
    /// Index of this caravan's slot in the manager's slot list; passed back to removeCaravan on
    /// expiry.
    /// </summary>
    private int _pos;
    public CartModel _model;
    public float _timeMoving;
    public float _timeDelay;
	public float _timeToFadeOut;
    private bool _treasureCaravan;
    private Dictionary<EResource, int> _loot;
    private TID _treasure;
    private int _level;
    private bool _delayed;
    private bool _moving;
    private bool _removing;
    private bool _fading;
    private float _timeStamp;
    private SpriteRenderer _sprite;
    private float currentAlpha;
    private Transform _transform;
    private Vector3 _initPos;
    private Vector3 _destination;
    private TimePlanGUI timePlanGUI;
    private TimePlanner expiredPlan;
    public double arrivalTime;
    #endregion

    /// <summary>
    /// Requires a child named Graphic with a SpriteRenderer and a TimePlanGUI in the children; both
    /// are needed by the setters below.
    /// </summary>
    public void init(int pos, BattleMap battleMap, int ID){
        init(ID, battleMap);
        timePlanGUI = GetComponentInChildren<TimePlanGUI>();
        _pos = pos;
        _transform = transform;
        _sprite = _transform.Find("Graphic").GetComponent<SpriteRenderer>();
    }

    public void initResourceCaravan(CartModel model, Dictionary<EResource, int> loot, double completeTimeSec, int timerPlanID = -1){
        _model = model;
        // _model must be assigned first, because addExpireTime reads its lifetime.
        addExpireTime(completeTimeSec, timerPlanID);
        _loot = loot;
        _treasureCaravan = false;
        _sprite.sprite = SpriteCache.Instance.spriteFrameByName(model.ExportName, "FullAtlas/units_projectiles_carts");
    }

    /// <summary>
    /// A timerPlanID of -1 means there is nothing to replace; otherwise the planner under that ID
    /// is unregistered first. The new planner gets the cart's lifetime and the absolute completion
    /// time, and its countdown shows under the localized expiry text.
    /// </summary>
    private void addExpireTime(double completeTimeSec, int timerPlanID){
        double durationSec = _model.getLifeTimeSec();
        if (timerPlanID != -1) {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(timerPlanID);
        }
        expiredPlan = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(getID(), durationSec, completeTimeSec, new CaravanPlanComplete(this));
        string _text = TextModel.findByNameAndReplaceLbs(TID.TID_CARAVAN_EXPIRE_TIME_PRETEXT) + "\n";
        timePlanGUI.setTextWraper(new TimePlanGUI.TextWrapper(_text, null));
        timePlanGUI.trackPlanner(expiredPlan);
    }

    /// <summary>
    /// Removal goes through the player's caravan manager so the slot is freed as well as the
    /// caravan destroyed.
    /// </summary>
    private void onPlanExireHandler(){
        Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().removeCaravan(_pos);
    }

    public void initTreasureCaravan(CartModel model, TID chestTID, int level, double completeTimeSec, int timerPlanID = -1){
        _model = model;
        addExpireTime(completeTimeSec, timerPlanID);
        _treasure = chestTID;
        _level = level;
        _treasureCaravan = true;
        _sprite.sprite = SpriteCache.Instance.spriteFrameByName(model.ExportName, "FullAtlas/units_projectiles_carts");
    }

    /// <summary>
    /// States are checked in priority order: moving, then fading, then pending removal. _timeStamp
    /// is shared and counts down the delay, then the travel time, then the fade time.
    /// </summary>
    private void Update() {
        if (_moving){
            _timeStamp -= Time.deltaTime;
            if (_delayed){
                if (_timeStamp <= 0){
                    startMovement();
                }
            }
            else{
                updatePosition();
            }
        }
        else if (_fading){
            _timeStamp -= Time.deltaTime;
            if (_timeStamp <= 0){
                finishFading();
            }
            else{
                updateFading();
            }
        }
        else if (_removing && !_fading && !GUIManager.Instance.isSomePopUpOpen()){
            starFading();
        }
    }

    /// <summary>
    /// Only flags removal; Update turns the flag into a fade-out. The expiry planner is untracked
    /// and unregistered so it cannot fire again for this caravan.
    /// </summary>
    public override void destroy() {
        base.destroy();
        _removing = true;
        if (OnDestroy != null)
            OnDestroy();
        timePlanGUI.unTrackPlanner();
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(expiredPlan);
    }

    private void starFading(){
        _fading = true;
        _timeStamp = _timeToFadeOut;
    }

    private void updateFading(){
		// Alpha falls linearly with the remaining time, e.g. 0.25 s left of a 1 s fade gives alpha
		// 0.25.
		CSSpriteRenderer.setAlpha(_sprite, _timeStamp/_timeToFadeOut);
    }

    private void finishFading() {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public void startMovement(){
        _delayed = false;
        _timeStamp = _timeMoving;
    }

    /// <summary>
    /// Jumps to initPosition at once and then waits _timeDelay. Call setTimes beforehand, since
    /// this reads _timeDelay.
    /// </summary>
    public void moveTo(Vector3 initPosition, Vector3 destination){
        this._initPos = _transform.position = initPosition;
        this._destination = destination;
        this._timeStamp = _timeDelay;
        this._moving = true;
        this._delayed = true;
    }

    private void updatePosition(){
        // Progress is 1 minus the remaining share of travel time: with _timeMoving 2 and 0.5 s
        // left it is 0.75. When _timeStamp drops below zero the factor exceeds 1 and Vector3.Lerp
        // clamps it. The caravan then lands exactly on the destination, and the distance test ends
        // the movement.
        _transform.position = Vector3.Lerp(this._initPos, this._destination, 1.0f - this._timeStamp / this._timeMoving);
        updateSortingLayer();
        if ((_transform.position-_destination).sqrMagnitude <= 0.001){
            finishMovement();
        }
    }

    private void finishMovement(){
        this._moving = false;
        if (OnFinishMovement != null)
            OnFinishMovement();
    }

    public bool isBeingRemoved(){
        return this._removing;
    }

    public TID getTreasure()
    {
        return this._treasure;
    }

    public int getTreasureLevel()
    {
        return this._level;
    }

    public bool isTreasureCaravan()
    {
        return this._treasureCaravan;
    }

    public void setPosition(Vector3 position){
        this._transform.position = position;
    }

    public bool isMoving(){
        return this._moving;
    }

    public void setTimeMoving(float timeMoving){
        this._timeMoving = timeMoving;
    }

    public void setTimeDelay(float timeDelay){
        this._timeDelay = timeDelay;
    }

    public void setTimeFadeOut(float timeToFadeOut)
    {
        this._timeToFadeOut = timeToFadeOut;
    }

    public void setTimes(float timeMovingToAdd, float timeDelay){
        this._timeMoving = timeMovingToAdd;
        this._timeDelay = timeDelay;
    }

    public int getPos(){
        return _pos;
    }

    /// <summary>
    /// A resource absent from the loot yields 0, because TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    public int getResourceLoot(EResource res){
        int ans = 0;
        _loot.TryGetValue(res, out ans);
        return ans;
    }

    public void setResourceLoot(EResource res, int amount){
        _loot[res] = amount;
    }

    public Dictionary<EResource, int> getLoots(){
        return _loot;
    }

    public void setLoots(Dictionary<EResource, int> loot){
        _loot = loot;
    }

    public bool canClick(){
        if (!_moving && !_removing)
            return true;
        return false;
    }

    public void updateSortingLayer(){
        Point caravanPosInGridSpace = GridExtensions.worldSpaceToGridSpace(_transform.position, Constants.BATTLE_MAP_GRID_SPACE);
        // Recomputed every frame while moving so the draw order follows the grid cell under the
        // caravan.
        int order = TileUtils.calculateLayerSortingOrder(caravanPosInGridSpace, 160);
        _sprite.sortingOrder = order;
    }

    /// <summary>
    /// Called once per resource moved into storage. Notifies listeners of the amount, then reports
    /// the collection to the server with this caravan's ID.
    /// </summary>
    public void collectResource(EResource res, int value){
        if (OnCollect != null) {
            OnCollect(res, value);
        }
        
        Client.sendCmd(CMD.CollectCaravan, this, new string[1]{getID().ToString()});
    }

    public void collectFinished(){
        if (OnFinishCollect != null) {        
            OnFinishCollect();
        }
    }

    public void onSignalClickHandler(){
        Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().clickInCaravan(this);
    }

    public TimePlanner getTimePlanner(){
        return expiredPlan;
    }

    /// <summary>
    /// Callback held by the global time planner. If setCaravan clears the reference, expiry skips
    /// removal but still shows the message in the village or big-map scene.
    /// </summary>
    private class CaravanPlanComplete : TimePlanner.ITimePlannerComplete
    {
        private Caravan caravan;
        public CaravanPlanComplete(Caravan caravan)
        {
            this.caravan = caravan;
        }
        public void onTimeComplete()
        {
            if (caravan != null)
            {
                caravan.onPlanExireHandler();
            }

            if (SceneManager.Instance.isVillage() || SceneManager.Instance.isBigMapScene())
            {
                string _text = TextModel.findByNameAndReplaceLbs(TID.TID_CARAVAN_EXPIRE);
                Singleton<BothGUIManager>.Instance.showMessage(_text, Color.red);
            }
        }

        public void setCaravan(Caravan caravan)
        {
            this.caravan = caravan;
        }
    }

}
