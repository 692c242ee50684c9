/*
 * Owns a fixed grid of caravan slots on the battle map and the caravans placed in them. Slots are
 * built once from two endpoints. Creating a caravan takes the first free slot, instantiates the
 * prefab into the pool container, and sends it in from behind the slot with random travel and
 * delay times. Clicks are matched to an occupied slot by distance and routed to treasure or
 * resource collection. Both free the slot through removeCaravan once the caravan is emptied, and
 * expired caravans come back through the same method.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GarnoVik.Game;


[Serializable]
public class CaravanManager {
    #region Atributes
    private Vector3 _pointA;
    private Vector3 _pointB;
    private int _caravansPerLine;
    private int _numRows;
    public float _caravanTimeMoving;
    public float _caravanDelay;
    public float _caravanTimeFadeOut;
    /// <summary>
    /// Incremented per created caravan and decremented per removal, independently of the slot
    /// flags.
    /// </summary>
    private int _numElements;
    private List<CaravanSlot> _listCaravansSlots;
    private Transform _caravanContainer;
    private Vector3 _normal;
    /// <summary>
    /// Slot hit by the last successful click, or -1 before any; openChest removes this slot's
    /// caravan.
    /// </summary>
    private int _lastSlotClicked = -1;
    /// <summary>
    /// Ranges in seconds for the random travel time and start delay given to each new caravan.
    /// </summary>
    private Vector2 _rangeRandomMoving;
    private Vector2 _rangeRandomDelay;

    private bool _storageFull = false;

    #endregion
    #region Methods
    /// <summary>
    /// BattleMap.Instance and its CaravansPool child must already exist; every slot is built up
    /// front.
    /// </summary>
    public CaravanManager(int caravansPerLine, int numRows, float caravanTimeMoving, float caravanTimeFadeOut) {
        this._caravansPerLine = caravansPerLine;
        this._numRows = numRows;
        this._caravanTimeMoving = caravanTimeMoving;
        this._caravanTimeFadeOut = caravanTimeFadeOut;
        this._rangeRandomMoving = new Vector2(1.5f, 2.0f);
        this._rangeRandomDelay = new Vector2(0.0f, 1.0f);
        _caravanContainer = BattleMap.Instance.transform.Find("SwapActive/Pools/CaravansPool");
        _pointB = new Vector3(30.94f, 7.93f, 0.0f);
        _pointA = new Vector3(36.59f, 11.51f, 0.0f);
        createAllCaravanSlots();
    }

    private void createAllCaravanSlots() {
        this._listCaravansSlots = new List<CaravanSlot>();
        // between is one step from _pointA toward _pointB. Rotating it 180 degrees about Y negates
        // x and z, which gives the offset from one row to the next.
        Vector3 between = (_pointB-_pointA) / _caravansPerLine;        
        _normal = Quaternion.Euler(new Vector3(0.0f, -180.0f, 0.0f)) * between;
        
        Vector3 newPosition;
        // Columns fill from the middle outward on alternating sides. With 4 per line, offset is 2
        // and i = 0,1,2,3 gives steps 2,1,3,0, since (int)((i+1)*0.5) is 0,1,1,2.
        int offset = _caravansPerLine / 2;
        for (int j = 0; j < _numRows; ++j){
            for (int i = 0; i < _caravansPerLine; ++i){
                if (i % 2 == 0){
                    newPosition =  _pointA + (offset + (int)((i+1) * 0.5f)) * between + j * _normal;
                }
                else{
                    newPosition =  _pointA + (offset - (int)((i+1) * 0.5f)) * between + j * _normal;
                }
                // Slots are listed row by row, so getFreeSlot fills the first row, middle first,
                // before the next.
                this._listCaravansSlots.Add(new CaravanSlot(newPosition, false, null));
            }
        }
    }

    /// <summary>
    /// Logs and gives up when no slot is free. The new caravan's ID doubles as the timer plan ID,
    /// so any planner already registered under it is unregistered first.
    /// </summary>
    public void addCaravanTreasure(CartModel model, TID chestTID, int treasureLvl)
    {
        Caravan newCaravan = createCaravan(AdminID.getNextValidID());
        if (newCaravan != null)
        {
            // Completion time is absolute: the planner's current time plus the cart's lifetime.
            double completeTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + model.getLifeTimeSec();
            newCaravan.initTreasureCaravan(model, chestTID, treasureLvl, completeTime, newCaravan.getID());
        }
        else
        {
            Debug.Log("All slot occupies");
        }
    }

    public void addCaravanResource(CartModel model, Dictionary<EResource, int> loot)
    {
        Caravan newCaravan = createCaravan(AdminID.getNextValidID());
        if (newCaravan != null)
        {
            double completeTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + model.getLifeTimeSec();
            newCaravan.initResourceCaravan(model, loot, completeTime, newCaravan.getID());
        }
        else
        {
            Debug.Log("All slot occupies");
        }
    }

    /// <summary>
    /// Here the ID and completion time come from the caller rather than being generated.
    /// </summary>
    public Caravan addCaravan(CartModel model, Dictionary<EResource, int> loot, int ID, double completedTime)
    {
        Caravan newCaravan = createCaravan(ID);
        newCaravan.initResourceCaravan(model, loot, completedTime, ID);
        return newCaravan;
    }

    public Caravan addCaravan(CartModel model, TID chestTID, int chestLvl, int ID, double completedTime)
    {
        Caravan newCaravan = createCaravan(ID);
        newCaravan.initTreasureCaravan(model, chestTID, chestLvl, completedTime, ID);
        return newCaravan;
    }

    /// <summary>
    /// Frees the slot and starts the caravan's removal. The slot keeps its caravan reference until
    /// setCaravan replaces it, so code reading slots must check occupy.
    /// </summary>
    public void removeCaravan(int index) {
        this._listCaravansSlots[index].occupy = false;
        this._listCaravansSlots[index].caravan.destroy();
        _numElements--;
    }

    /// <summary>
    /// Returns null when every slot is occupied.
    /// </summary>
    private Caravan createCaravan(int caravanID) {
        Caravan newCaravan = null;
        int index = getFreeSlot();
        if (index != -1){
            CaravanSlot slot = _listCaravansSlots[index];
            string path = "items/caravan/Caravan";
            newCaravan = Resources.Load<GameObject>(path).GetComponent<Caravan>();
			newCaravan = GameObject.Instantiate(newCaravan.gameObject).GetComponent<Caravan>();
			// init must run before setTimes and moveTo, since it caches the transform they use.
			newCaravan.init(index, BattleMap.Instance, caravanID);
            newCaravan.transform.SetParent(_caravanContainer);
            slot.setCaravan(newCaravan);
            float newMovingTime = UnityEngine.Random.Range(this._rangeRandomMoving.x, this._rangeRandomMoving.y);
            float newDelayTime = UnityEngine.Random.Range(this._rangeRandomDelay.x, this._rangeRandomDelay.y);
            slot.caravan.setTimes(newMovingTime, newDelayTime);
            // Starts 4.5 row offsets behind the slot and slides onto it.
            slot.caravan.moveTo(slot.position + _normal * 4.5f, slot.position);
            _numElements++;
        }
        return newCaravan;
    }

    private int getFreeSlot(){
        for (int i = 0; i < _listCaravansSlots.Count; ++i){
            if (!_listCaravansSlots[i].occupy){
                return i;
            }
        }
        return -1;
    }

    public void openChest()
    {
        if (_lastSlotClicked != -1)
        {
            this.removeCaravan(_lastSlotClicked);
        }
    }

    /// <summary>
    /// Stops at the first occupied slot within the squared distance. That slot is remembered as
    /// last clicked even when its caravan refuses the click while moving or being removed.
    /// </summary>
    public bool clickInAnyCaravan(Vector3 clickPosition, float distanceToDetectSqr)
    {
        bool success = false;
        for (int i = 0; i < _listCaravansSlots.Count && !success; ++i)
        {
            success = _listCaravansSlots[i].clickInSlot(clickPosition, distanceToDetectSqr);
            if (success)
            {
                if (_listCaravansSlots[i].caravan.canClick())
                {
                    clickInCaravan(_listCaravansSlots[i].caravan);
                }
                _lastSlotClicked = i;
            }
        }
        return success;
    }

    public void clickInCaravan(Caravan caravan)
    {
        if (caravan.isTreasureCaravan())
        {
            collectTreasureCaravan(caravan);
        }
        else
        {
            collectResourceCaravan(caravan);
        }
    }

    private void collectTreasureCaravan(Caravan caravan)
    {
        // A treasure is taken only when the item inventory has room; otherwise the caravan stays
        // and a warning is shown.
        bool fullInventory = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().isFull();
        if (!fullInventory)
        {
            TID chestTID = caravan.getTreasure();
            int level = caravan.getTreasureLevel();
            ChestModel chestModel = BaseModel<ChestModel>.getByTID(chestTID, level);
            TID itemToSpawn = chestModel.ItemAssociated;
            // The item gets a fresh ID and is tied to the caravan's ID; the collection is then
            // reported to the server and the slot freed.
            BattleMap.Instance.createItemAndAddInventory(AdminID.getNextValidID(), caravan.getID(), itemToSpawn, level);
            Client.sendCmd(CMD.CollectCaravan, caravan, new string[1] { caravan.getID().ToString() });
            removeCaravan(caravan.getPos());
            BattleMap.Instance.addEffectAndPlay("CollectCaravanTreasure", 0.0f, 0.0f, 0.0f, 0.0f, 0);
        }
        else
        {
            string _text = TextModel.findByNameAndReplaceLbs(TID.TID_ITEM_INVENTORY_INVENTORY_FULL);
            Singleton<BothGUIManager>.Instance.showMessage(_text, Color.red);
        }
    }

    private void collectResourceCaravan(Caravan caravan)
    {
        ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();

        Dictionary<EResource, int> loot = new Dictionary<EResource, int>();
        Dictionary<EResource, int> capLoot = new Dictionary<EResource, int>();
        capLoot.Add(EResource.GOLD, 0);
        capLoot.Add(EResource.FOOD, 0);
        capLoot.Add(EResource.GEMS, 0);
        // In the tutorial, the tutorial director receives the loot before it is split.
        var isTutorialPlaying = GameInfo.Instance.playingTutorial;
        if(isTutorialPlaying)
            GameObject.Find("TutorialDirector").GetComponent<TutorialDirector>().setCaravanLoot(caravan.getLoots());

        foreach (KeyValuePair<EResource, int> item in caravan.getLoots())
        {
            // newValue starts as the full amount, so a resource with full storage keeps all of it.
            // The return of modifyCurrentValue is treated as the part that did not fit. With 100
            // gold and a return of 30, 70 is shown as collected, and 30 stays on the caravan with
            // a storage-full message.
            int newValue = item.Value;
            if (!resM.isFull(item.Key))
            {
                newValue = resM.modifyCurrentValue(item.Key, item.Value);
            }
            if (newValue != item.Value)
            {
                caravan.collectResource(item.Key, item.Value - newValue);
                ResourceModel resModel = BaseModel<ResourceModel>.getByTID(
                    ResourceManager.EResourceToTID(item.Key), 1);
                BattleMap.Instance.addEffectAndPlay(resModel.CollectEffect, 0.0f, 0.0f, 0.0f, 0.0f, 0);
                capLoot[item.Key] = (item.Value - newValue);
            }

            if (newValue > 0)
            {
                loot.Add(item.Key, newValue);
                string _text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_STORAGE_FULL);
                Singleton<BothGUIManager>.Instance.showMessage(_text, Color.red);
            }
        }
        
        // The caravan keeps only leftovers and is removed when none remain. collectFinished fires
        // in both cases so listeners reset.
        caravan.setLoots(loot);
        if (loot.Count <= 0)
        {
            removeCaravan(caravan.getPos());
        }

        caravan.collectFinished();
    }

    public int getNumCaravans() {
        return _numElements;
    }

    /// <summary>
    /// Destroys every pooled caravan object and empties the slot list, after which getFreeSlot
    /// finds no slot.
    /// </summary>
    public void onGameClose() {
        if (this._caravanContainer != null) {
            foreach (Transform trans in this._caravanContainer){
                GameObject.Destroy(trans.gameObject);
            }
            this._listCaravansSlots.Clear();
        }
    }

    public List<CaravanSlot> getCaravanSlots(){
        return _listCaravansSlots;
    }

    /// <summary>
    /// Walks slots from last to first, so the result is in reverse slot order.
    /// </summary>
    public List<Caravan> getCaravans() {
        List<Caravan> caravans = new List<Caravan>();
        for (int i = _listCaravansSlots.Count - 1; i >= 0; --i) {
            if (_listCaravansSlots[i].occupy) { 
                caravans.Add(_listCaravansSlots[i].caravan);
            }
        }
        return caravans;
    }
    #endregion
}

/// <summary>
/// setCaravan sets occupy from whether the caravan is non-null, and clickInSlot only matches
/// occupied slots within the squared distance.
/// </summary>
[Serializable]
public class CaravanSlot {
    public Vector3 position;
    public bool occupy;
    public Caravan caravan;
    public CaravanSlot(Vector3 WorldPosition, bool isOccupy, Caravan caravanElement) {
        this.position = WorldPosition;
        this.occupy = isOccupy;
        this.caravan = caravanElement;
    }
    public void setCaravan(Caravan newCaravan) {
        this.caravan = newCaravan;
        if (caravan != null) {
            this.occupy = true;
        }
        else {
            this.occupy = false;
        }
    }

    public bool clickInSlot(Vector3 pos, float distanceSqr) {        
        return occupy && (pos - position).sqrMagnitude <= distanceSqr;
    }
}
