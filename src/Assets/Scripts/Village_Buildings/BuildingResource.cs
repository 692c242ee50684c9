/*
 * Holds an amount of one resource in a Collector for a building. When the model's ResourcePerHour
 * is positive, the building produces that resource over time; otherwise it acts as storage that
 * raises the player's maximum for the resource. In the village, update accrues production, a
 * resource-manager listener tracks whether the player's store is full, and
 * OnShowSignal/OnCollectorFull drive a collect signal; selecting a producer that shows the signal
 * collects into the player's store. In attack, scout and replay scenes, takeHitPoints turns damage
 * into loot taken from the collector. init must run first because it sets the resource type, the
 * collector and the listeners that later calls rely on.
 */
using UnityEngine;
using GarnoVik.Game;

public class BuildingResource : Building {

	public delegate void CollectorFull(bool full);
	public delegate void ShowSignal(bool show);
	public delegate void Collect(int amount);
	public delegate void AddCapacity(int amount);

	public event CollectorFull OnCollectorFull;
	public event ShowSignal OnShowSignal;
	public event Collect OnCollect;
	public event AddCapacity OnAddCapacity;
	public event ShowSignal OnBoost;

	[SerializeField] private Collector _collector;
	private EResource _resource;
	/// <summary>
	/// Fraction of collector fill (1%) at or above which checkSignal shows the signal even when the
	/// player's store is not full.
	/// </summary>
	private float _pencentageToShowSignal = 0.01f;
	private bool _showingSignal;
	/// <summary>
	/// Set by changeInResource: true when the player's current value for this resource has reached
	/// a positive maximum.
	/// </summary>
	private bool _maxStorageIsfull;

	private bool isCollector;

	/// <summary>
	/// Starts as floor(loot percentage × collector amount) and is raised to the collector amount
	/// whenever the amount reaches or exceeds it.
	/// </summary>
	private int _lootCanBeStolen;
	private float _totalAcumulativeLooty;
	private float _percentageOfLooty;
	private int _lootyStolen;

	/// <summary>
	/// Fractional loot carried between hits; whole units leave the collector once it reaches 1.
	/// </summary>
	private float _acumulativeLooty;
	private float _lootyPerHitPoint;
	private int _lootyStolenLastHit;

	/// <summary>
	/// Set when the player collects while the store is full; checkSignal does nothing until
	/// changeInResource sees free space or resetVars runs.
	/// </summary>
	private bool _signalRemoved;

	private float _resourcePerSec;
	/// <summary>
	/// Fractional production carried between frames; each whole unit moves one unit into the
	/// collector.
	/// </summary>
	private float resourcePerSecAccum = 0;

	/// <summary>
	/// Sum of all boost percentages applied through boost; 0 means the base rate.
	/// </summary>
	private int _percentageBoost = 0;

	public ResourceModel resourceModel = null;

	public override bool init( BattleMap world, BuildingModel bModel, Team team, Point cell, int level, int id ) {
		
		bool ret = base.init( world, bModel, team, cell, level, id );

		// Subscribed in every scene, so each battle map load clears the signal flags.
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += resetVars;
		isCollector = bModel.ResourcePerHour > 0;
		setResourceType();

		if( Singleton<SceneManager>.Instance.isVillage() )
		{
			// While the scene is still loading, listeners are attached by onBattleMapWasLoaded
			// after the load instead of now.
			if( Singleton<SceneManager>.Instance.isLoadingScene() ){
				Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapWasLoaded;
			} else {
				addListeners();
			}
			// A pre-created building gets a zero-capacity collector; updateStorage sets the real
			// capacity later.
			if( !battleMapEntityController.isPreCreating() ){
				_collector = new Collector(getMaxModelStorage());
			} else {
				_collector = new Collector(0);
			}
			// Only storage buildings that are loaded with the scene, rather than being created or
			// pre-created, add their capacity to the player's maximum here.
			if( !isCollector &&
			   !battleMapEntityController.isCreating() &&
			   !battleMapEntityController.isPreCreating() &&
			   Singleton<SceneManager>.Instance.isLoadingScene())
			{
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, _collector.getMaxCapacity() );
			}
		}else if( Singleton<SceneManager>.Instance.isAttack() || Singleton<SceneManager>.Instance.isScout() || Singleton<SceneManager>.Instance.isReplay() )
		{
			_collector = new Collector(getMaxModelStorage());
		}

		// Percentage must be set before the loot amount, which multiplies by it.
		calculatePercentageOfLooty();
		calculateLootyCanBeStolen();

		if( Singleton<SceneManager>.Instance.isVillage() )
		{
			checkResources();
		}

		if( buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP){
			battleMap.getArmyCampSelector().addArmyCamp(this);
		}


		return ret;
	}

	private void calculateLootyCanBeStolen(){
		// Example: percentage 0.2 and amount 1234 give floor(246.8) = 246.
		_lootCanBeStolen = Mathf.FloorToInt(_percentageOfLooty * _collector.getAmount () );
	}

	public void resetVars(){
		_signalRemoved = false;
		_showingSignal = false;
	}


	private void addListeners()
	{
		if( Singleton<SceneManager>.Instance.isVillage()){
			battleMapEntityController.getListeners().addSelectedListener( setSelected, 0 );
			battleMapEntityController.getListeners().addFinishUpgradeListener( updateStorage );
			battleMapEntityController.getListeners().addFinishLoadListener( updateStorage );
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener( _resource, changeInResource );
		}
	}

	private void onBattleMapWasLoaded()
	{
		addListeners();
		_signalRemoved = false;
		checkResources();
	}

	private void setResourceType()
	{
		string resString = string.Empty;
			
		resString = buildingModel.ProducesResource;

		// The model's ProducesResource string is upper-cased and parsed into EResource; the
		// resource model is looked up at level 1.
		_resource = ParseUtils.parseEnum<EResource>( resString.ToUpper(), string.Empty );
		resourceModel = ResourceModel.getByTID( ResourceManager.EResourceToTID(_resource), 1 );
	}

	// Update is called once per frame
	public override void update (float dt)
	{
		base.update (dt);

		// Collect resources over time from collectors
		if( isCollector && Singleton<SceneManager>.Instance.isVillage() )
		{
			// Production pauses while creating or upgrading; the accumulator keeps its fraction.
			if( getController().isCreating() ||
			   getController().isUpgrading() )
			{
				return;
			}

			if( !getController().isUpgrading()){
				if( !_collector.isFull() ){
					// Example: 3600 per hour is 1 per second, so at dt 0.016 a unit lands about
					// every 63 frames. At most one unit is added per frame, and any extra stays in
					// the accumulator.
					resourcePerSecAccum += _resourcePerSec * dt;
					if( resourcePerSecAccum >= 1.0f ){
						resourcePerSecAccum--;
						addToCollector(1);
						// The signal is not refreshed while the building is selected.
						if( !getController().isSelected() ){
							checkSignal( _maxStorageIsfull );
						}
					}
				} else {
					checkSignal( _maxStorageIsfull );
				}
			}
		} 
	}


	/// <summary>
	/// Registered for finish-upgrade and finish-load, so it runs after the model level changes or
	/// the building loads.
	/// </summary>
	public virtual void updateStorage( bool ok )
	{
		if( battleMapEntityController != null ){
			if( battleMapEntityController.isPreCreating() ||
			    battleMapEntityController.isCreating()
			  )
			{
				return;
			}
		}

		int newStorage = 0;
		if( isCollector ){
			newStorage = buildingModel.ResourceMax;
			calculateResourcePerSecond();
			_collector.setMaxCapacity( newStorage );
			// Adding 0 re-runs the loot bookkeeping and fires OnAddCapacity without changing the
			// amount.
			addToCollector(0);
		}
		else if( _resource == EResource.FOOD )
		{
			newStorage = buildingModel.MaxStoredFood;
			// Only the change in capacity goes to the player's maximum. Example: a storage going
			// from 1500 to 3000 adds 1500.
			int diff = newStorage - _collector.getMaxCapacity();
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff );
		}
		else if( _resource == EResource.GOLD )
		{
			newStorage = buildingModel.MaxStoredGold;
			int diff = newStorage - _collector.getMaxCapacity();
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff );
		}
		else if( _resource == EResource.MANA )
		{
			newStorage = buildingModel.MaxMana;
			int diff = newStorage - _collector.getMaxCapacity();
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff );
		}
		else if( _resource == EResource.POBLATION )
		{
			newStorage = buildingModel.HousingSpace;
			int diff = newStorage - _collector.getMaxCapacity();
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff );
		}

		// Capacity is updated after the difference is taken, so the next call measures from this
		// value.
		_collector.setMaxCapacity( newStorage );
	}

	public void addToCollector( int amount, bool checkMana = true ){
		_collector.add( amount );
		if( _lootCanBeStolen <= _collector.getAmount() ){
			_lootCanBeStolen = _collector.getAmount();
		}

		if( OnAddCapacity != null ){
			OnAddCapacity(_collector.getAmount() );
		}

		// Mana also goes straight into the player's current value unless checkMana is false.
		if( _resource == EResource.MANA && checkMana ){
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(_resource, amount );
		}
	}

	public int getMaxModelStorage()
	{
		if( isCollector )
		{
			return buildingModel.ResourceMax;
		}
		else
		{
			if( _resource == EResource.FOOD )
			{
				return buildingModel.MaxStoredFood;
			}
			else if( _resource == EResource.GOLD )
			{
				return buildingModel.MaxStoredGold;
			}
			else if( _resource == EResource.MANA )
			{
				return buildingModel.MaxMana;
			}
			else if( _resource == EResource.POBLATION )
			{
				return buildingModel.HousingSpace;
			}
		}

		// Any resource type other than the four storage types gives 0.
		return 0;
	}


	public override void destroy ()
	{
		base.destroy ();
		if( buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP){
			battleMap.getArmyCampSelector().removeArmyCamp(this);
		}
	}

	public Collector getCollector()
	{
		return _collector;
	}

	public float getPercentajeOfLooty(){
		return _percentageOfLooty;
	}

	public int getPosibleLooty()
	{
		float amount = getCollector().getAmount ();
		// Computed from the current amount, unlike the cached value from getLootyCanBeStolen.
		return Mathf.FloorToInt (_percentageOfLooty * amount );
	}

	public int getLootyCanBeStolen(){
		return _lootCanBeStolen;
	}

	public double getTotalAcumulativeLooty()
	{
		return _totalAcumulativeLooty;
	}

	public EResource getResource()
	{
		return _resource;
	}

	public float getResourcePerSecond()
	{
		return _resourcePerSec;
	}

	public void calculateResourcePerSecond()
	{
		// Example: 1800 per hour gives 0.5 per second; a 25 percent boost makes it 0.625.
		_resourcePerSec = buildingModel.ResourcePerHour / 3600.0f;

		if( _percentageBoost > 0 ){
			_resourcePerSec = _resourcePerSec * (1.0f+_percentageBoost*0.01f);
		}
	}

	public int getResourcePerHour()
	{
		return buildingModel.ResourcePerHour;
	}

	public void calculateLootyPerHit()
	{
		float modifierPlus = 1.0f;
		float percentage = getPercentajeOfLooty() * modifierPlus;
		// Loot is spread over the model's full hit points. Example: amount 1000, percentage 0.2
		// and 400 hit points give 0.5 per hit point.
		_lootyPerHitPoint = (getCollector().getAmount () * percentage  ) / buildingModel.Hitpoints;
	}

	public void calculatePercentageOfLooty()
	{
		_percentageOfLooty = isCollector ? GlobalsModel.getLootPercentageCollector() : GlobalsModel.getLootPercentageStorage();
	}

	public int getLootyStolen()
	{
		return _lootyStolen;
	}

	public int getStolenLastHit(){
		return _lootyStolenLastHit;
	}

	public double getLootyPerHit()
	{
		return _lootyPerHitPoint;
	}

	protected override void takeHitPoints (int val)
	{
		// Computed on the first hit from the collector amount at that moment; it is recomputed on
		// each hit while it stays zero.
		if( _lootyPerHitPoint == 0.0f ){
			calculateLootyPerHit();

			calculateLootyCanBeStolen();
		}

		// Damage is capped at the remaining hit points, so overkill steals nothing extra.
		if( val > hitPoints ){
			val = hitPoints;
		}

		if( _lootyPerHitPoint != 0 )
		{
			_acumulativeLooty += val * _lootyPerHitPoint;
			_totalAcumulativeLooty += val * _lootyPerHitPoint;

			// Example: 0.5 per point and a 3-point hit accumulate 1.5; 1 unit is taken and 0.5
			// carries over. _lootyStolenLastHit changes only when at least one unit is taken.
			if( _acumulativeLooty >= 1.0f ){
				int int_lootyPerHitPoint = Mathf.FloorToInt(_acumulativeLooty );
				getCollector().take(int_lootyPerHitPoint);
				if( OnAddCapacity != null ){
					OnAddCapacity(0);
				}

				_acumulativeLooty -= int_lootyPerHitPoint;
				_lootyStolen += int_lootyPerHitPoint;
				_lootyStolenLastHit = int_lootyPerHitPoint;

			}
		}
		
		base.takeHitPoints (val);
	}

	public void checkSignal( bool generalIsFull )
	{
		if( _signalRemoved || battleMapEntityController.isUpgrading() ){
			return;
		}

		// OnCollectorFull fires on every call that gets past the guard, while OnShowSignal fires
		// only when the shown state changes.
		if( OnCollectorFull != null ){
			OnCollectorFull(generalIsFull);
		}

		if( generalIsFull ){
			if( !_showingSignal ){
				_showingSignal = true;
				if( OnShowSignal != null ){
					OnShowSignal(_showingSignal);
				}
			}
		}
		else if( _collector.getMaxCapacity() > 0 && 
		        ((float)_collector.getAmount() / _collector.getMaxCapacity() >= _pencentageToShowSignal ) )
		{
			if( !_showingSignal )
			{
				if( OnShowSignal != null ){
					OnShowSignal(true);
				}
				_showingSignal = true;
			}
		}
		else if( _showingSignal ){
			if( OnShowSignal != null ){
				OnShowSignal(false);
			}
			_showingSignal = false;
		}
	}

	/// <summary>
	/// Returns false only when a producer showing its signal is selected and collected. Storage
	/// buildings hide the signal on selection and show it again on deselection if their collector
	/// is full.
	/// </summary>
	public bool setSelected( bool selected )
	{
		if( isCollector ){
			if( selected ){
				if( _showingSignal ){
					_showingSignal = false;

					if( _maxStorageIsfull ){
						_signalRemoved = true;
					}

					if( !getController().isPreCreating() ){
						if( OnShowSignal != null ){
							OnShowSignal(false);
						}
						collectResource();
					}
					return false;
				}
			}
			else {
				// After a collect while the store was full, deselection leaves the signal hidden.
				if( _signalRemoved ){
					return true;
				} else {
					checkSignal(_maxStorageIsfull);
				}
			}
		} 
		else 
		{
			if( selected ){
				if( _showingSignal ){
					if( OnShowSignal != null ){
						OnShowSignal(false);
					}
					_showingSignal = false;
				}
			} else {
				if( _collector.isFull() && !_showingSignal ){
					if( OnShowSignal != null ){
						OnShowSignal(true);
					}
					_showingSignal = true;
				}
			}
		}
		
		return true;
	}

	public void collectResource()
	{
		if( !_maxStorageIsfull ){
			// The player's resource manager returns a count that is written back into the
			// collector; amount minus that count is reported through OnCollect.
			int amount = _collector.takeAll();

			// Check if there are enough empty space to add the resources

			int ret = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue( _resource, amount );

			int diff = amount - ret;
			if( OnCollect != null ){
				OnCollect(diff);
			}

			setCurrentAmount( ret );

			// Tells the server about the collection, keyed by building ID, then plays the
			// resource's collect effect.
			Client.sendCmd( CMD.CollectResources, getID().ToString() );
			battleMap.addEffectAndPlay( resourceModel.CollectEffect, 0, 0, 0 );
		} else {
			// With the player's store full nothing is taken; the signal is hidden and a
			// storage-full message is shown.
			if( OnShowSignal != null ){
				OnShowSignal(false);
			}
			_showingSignal = false;
			if( Singleton<GUIManager>.Instance != null ){
				string t = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_STORAGE_FULL );
				Singleton<BothGUIManager>.Instance.showMessage( t, Color.red );
			}
		}
	}

	public void setCurrentAmount( int amount )
	{
		_collector.setAmount(amount);
		if( _lootCanBeStolen <= _collector.getAmount() ){
			_lootCanBeStolen = _collector.getAmount();
		}

		if( OnAddCapacity != null ){
			OnAddCapacity(amount);
		}
	}

	public void checkResources()
	{
		int currentResource = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue( _resource );
		int maxResource = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue( _resource );

		// Skipped when the player's maximum for this resource is 0.
		if( maxResource > 0 ){
			changeInResource( currentResource, maxResource );
		}
	}

	private void changeInResource( int currentResource, int maxResource ){
		// Free space in the store clears _signalRemoved so the signal can return.
		_maxStorageIsfull = currentResource >= maxResource && maxResource > 0;
		if( !_maxStorageIsfull ){
			_signalRemoved = false;
		}

		// The signal is not refreshed while upgrading.
		if( !battleMapEntityController.isUpgrading() ){
			checkSignal(_maxStorageIsfull);
		}
	}

	public bool isBuildingCollector()
	{
		return isCollector;
	}

	// Called when battleMapEntity is Destroyed
	void OnDestroy()
	{
		if( Singleton<SceneManager>.Instance != null ){
			// Both handlers are removed, even though onBattleMapWasLoaded is added only when the
			// scene was loading; removing an absent handler has no effect.
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= resetVars;
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapWasLoaded;
		}

		if( Singleton<DataPersistent>.Instance != null ){
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener( _resource, changeInResource );
		}
	}

	public void boost( int boost ){
		// Boosts add up, and a negative value lowers the total. Only positive boosts are sent to
		// the server.
		_percentageBoost += boost;
		bool positive = boost > 0;

		if( OnBoost != null ){
			OnBoost(boost > 0);
		}

		calculateResourcePerSecond();

		if( positive ){
			Client.sendCmd (CMD.BoostBuilding, getID ().ToString() );
		}
	}

}
