/// <summary>
/// Keeps a building's level label above it, raising it by _movingOffsetY while the building is busy
/// and lowering it after a timed delay. init writes the label, takes the resting spot _position
/// from the footprint and centre, and picks raised or lowered from production or research status.
/// Move, upgrade and remove events drive moveUp and moveDown. So do production or research events
/// for five building kinds, and those subscriptions follow each building's own register and
/// unregister events. moveUp cancels the pending lowering timer; moveDown skips while production or
/// research is on, else replaces the timer in _invokeIdLevel with one calling setDown.
/// </summary>
public class BHUDLevel : BHUD
{
	/// <summary>
	/// Resting position of the label; setUp offsets from it, setDown returns to it, and
	/// setPositionInMiddleTop recomputes it when the building moves.
	/// </summary>
	private UnityEngine.Vector3 _position;
	/// <summary>
	/// True while the label is raised; production and research start events skip moveUp when it is
	/// already set.
	/// </summary>
	private bool _setted;
	private int _idEntity;
	/// <summary>
	/// Id of the pending GlobalTimePlanner timer that will call setDown; moveUp and moveDown
	/// unregister it before raising or rescheduling.
	/// </summary>
	private int _invokeIdLevel;
	public UnityEngine.Color _defaultColor = UnityEngine.Color.white;
	public float _movingOffsetY = 0.2f;
	private int _currentLevel = -1;
	public override void init()
	{
		base.init();
		TMPro.TextMeshProUGUI component = base.GetComponent<TMPro.TextMeshProUGUI>();
		component.color = this._defaultColor;
		// setLevel on the next line replaces this name text with the level text.
		component.text = TextModel.findByNameAndReplaceLbs(this._bmEntity.getCommonModel().getNameTID(), new System.Collections.Generic.KeyValuePair<string, string>[0]);
		this.setLevel();
		this._idEntity = this._bmEntity.getID();
		this.setPositionInMiddleTop();
		this._position = base.transform.position;
		TID tid = this._bmEntity.getCommonModel().getTID();
		// These three kinds start raised or lowered from production state and the lab from
		// research state; any other kind stays at the resting position until show rechecks.
		if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR || tid == TID.TID_BUILDING_SPELL_HOUSE)
		{
			bool productionOn = Singleton<UnitProductionManager>.Instance.isProductionOn(this._idEntity);
			if (productionOn)
			{
				this.setUp();
			}
			else
			{
				this.setDown();
			}
		}
		else if (tid == TID.TID_BUILDING_RESEARCH_LAB)
		{
			// Assumes an entity with the lab TID is a ResearchLab; the as-cast would otherwise
			// give null.
			ResearchLab researchLab = this._bmEntity as ResearchLab;
			bool researching = researchLab.isResearchingOn();
			if (researching)
			{
				this.setUp();
			}
			else
			{
				this.setDown();
			}
		}
		// show reveals the label only once pre-creation is over, first raising it if the building
		// is busy.
		this.show();
	}
	public override void setPositionInMiddleTop()
	{
		Point totalSize = this._bmEntity.getCommonModel().getTotalSize();
		// Only the vertical part matters: for a footprint 3 tall this gives 3 × 0.5 × 0.16375 ×
		// 0.5 = 0.1228 plus _offsetYPosition, which the next lines add to the building centre's y.
		base.transform.position = totalSize.y * 0.5f * UnityEngine.Vector3.up * 0.16375f * 0.5f + UnityEngine.Vector3.up * this._offsetYPosition;
		float x = this._bmEntity.getCenter().x;
		float y = this._bmEntity.getCenter().y;
		CSTransform.setPosition(base.transform, x, y + base.transform.position.y);
		this._position = base.transform.position;
	}
	protected override void registerAllListeners()
	{
		// Moving the building recomputes the resting spot and re-raises the label if needed.
		this._bmEntity.getListenersInterface().addCanBuildListener(new BuildingControllerListeners.CanBuildListener(this.moveBuilding), 1);
		// Finishing an upgrade refreshes the level text and, through this and the moveDown
		// listener below, schedules lowering; each moveDown call unregisters the previous timer
		// first, so only one lowering stays pending.
		this._bmEntity.getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.upgradeLevel));
		this._bmEntity.getListenersInterface().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.moveUp));
		this._bmEntity.getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.moveDown));
		// Removal raises the label like an upgrade; finishing removal lowers it through
		// moveDownSingle, which adapts the argument-less listener.
		this._bmEntity.getListenersInterface().addStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(this.moveUp));
		this._bmEntity.getListenersInterface().addFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(this.moveDownSingle));
		TID tid = this._bmEntity.getCommonModel().getTID();
		// The hero altar is cast to DefenseArmy, so its entity must be one or the cast throws.
		if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
		{
			DefenseArmy defenseArmy = (DefenseArmy)this._bmEntity;
			defenseArmy.OnRegisterListenersHandler += new DefenseArmy.ListenersDependencies(this.onRegisterListenersHandler);
			defenseArmy.OnUnRegisterListenersHandler += new DefenseArmy.ListenersDependencies(this.onRemoveListenersHandler);
			// Called directly too, so the production or research subscriptions exist at once
			// rather than only after the building next raises its register event.
			this.onRegisterListenersHandler();
		}
		else if (tid == TID.TID_BUILDING_BARRACK)
		{
			Barrack barrack = (Barrack)this._bmEntity;
			barrack.OnRegisterListenersHandler += new Barrack.ListenersDependencies(this.onRegisterListenersHandler);
			barrack.OnUnRegisterListenersHandler += new Barrack.ListenersDependencies(this.onRemoveListenersHandler);
			this.onRegisterListenersHandler();
		}
		else if (tid == TID.TID_BUILDING_SPELL_HOUSE)
		{
			SpellHouse spellHouse = (SpellHouse)this._bmEntity;
			spellHouse.OnRegisterListenersHandler += new SpellHouse.ListenersDependencies(this.onRegisterListenersHandler);
			spellHouse.OnUnRegisterListenersHandler += new SpellHouse.ListenersDependencies(this.onRemoveListenersHandler);
			this.onRegisterListenersHandler();
		}
		else if (tid == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab researchLab = this._bmEntity as ResearchLab;
			researchLab.OnRegisterListenersHandler += new ResearchLab.ListenersDependencies(this.onRegisterListenersHandler);
			researchLab.OnUnRegisterListenersHandler += new ResearchLab.ListenersDependencies(this.onRemoveListenersHandler);
			this.onRegisterListenersHandler();
		}
	}
	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		// Nothing is detached when no building is bound.
		if (this._bmEntity != null)
		{
			this._bmEntity.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(this.moveBuilding));
			this._bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.moveUp));
			this._bmEntity.getListenersInterface().removeStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(this.moveUp));
			this._bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.moveDown));
			this._bmEntity.getListenersInterface().removeFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(this.moveDownSingle));
			TID tid = this._bmEntity.getCommonModel().getTID();
			if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
			{
				DefenseArmy defenseArmy = (DefenseArmy)this._bmEntity;
				defenseArmy.OnRegisterListenersHandler -= new DefenseArmy.ListenersDependencies(this.onRegisterListenersHandler);
				defenseArmy.OnUnRegisterListenersHandler -= new DefenseArmy.ListenersDependencies(this.onRemoveListenersHandler);
			}
			else if (tid == TID.TID_BUILDING_BARRACK)
			{
				Barrack barrack = (Barrack)this._bmEntity;
				barrack.OnRegisterListenersHandler -= new Barrack.ListenersDependencies(this.onRegisterListenersHandler);
				barrack.OnUnRegisterListenersHandler -= new Barrack.ListenersDependencies(this.onRemoveListenersHandler);
			}
			else if (tid == TID.TID_BUILDING_SPELL_HOUSE)
			{
				SpellHouse spellHouse = (SpellHouse)this._bmEntity;
				spellHouse.OnRegisterListenersHandler -= new SpellHouse.ListenersDependencies(this.onRegisterListenersHandler);
				spellHouse.OnUnRegisterListenersHandler -= new SpellHouse.ListenersDependencies(this.onRemoveListenersHandler);
			}
			else if (tid == TID.TID_BUILDING_RESEARCH_LAB)
			{
				ResearchLab researchLab = this._bmEntity as ResearchLab;
				researchLab.OnRegisterListenersHandler -= new ResearchLab.ListenersDependencies(this.onRegisterListenersHandler);
				researchLab.OnUnRegisterListenersHandler -= new ResearchLab.ListenersDependencies(this.onRemoveListenersHandler);
			}
			// Runs for every kind; for kinds that never subscribed to the production manager,
			// removing an absent handler from a delegate does nothing.
			this.onRemoveListenersHandler();
		}
	}
	private void onRegisterListenersHandler()
	{
		// Only a lab listens to its own research events; every other kind listens to the shared
		// production manager, whose events carry a building id the handlers compare with
		// _idEntity.
		if (this._bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab researchLab = this._bmEntity as ResearchLab;
			researchLab.OnResearchStart += new ResearchLab.TimePlannerDelegate(this.onResearchStart);
			researchLab.OnResearchFinish += new ResearchLab.EmptyDelegate(this.onResearchFinish);
			bool researching = researchLab.isResearchingOn();
			if (researching)
			{
				// Syncs the label with the lab's current state at subscription time;
				// onResearchStart ignores the null plan.
				this.onResearchStart(TID.TID_BUILDING_RESEARCH_LAB, null);
			}
			else
			{
				this.onResearchFinish();
			}
		}
		else if (Singleton<UnitProductionManager>.Instance != null)
		{
			// Nothing is subscribed when no production manager instance exists.
			Singleton<UnitProductionManager>.Instance.OnProductionStart += new UnitProductionManager.ProductionUpdated(this.onProductionStart);
			Singleton<UnitProductionManager>.Instance.OnProductionFinish += new UnitProductionManager.ProductionUpdated(this.onProductionFinishHandler);
		}
	}
	private void onRemoveListenersHandler()
	{
		if (this._bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
		{
			ResearchLab researchLab = this._bmEntity as ResearchLab;
			researchLab.OnResearchStart -= new ResearchLab.TimePlannerDelegate(this.onResearchStart);
			researchLab.OnResearchPause -= new ResearchLab.BoolDelegate(this.onResearchPause);
			researchLab.OnResearchFinish -= new ResearchLab.EmptyDelegate(this.onResearchFinish);
		}
		else if (Singleton<UnitProductionManager>.Instance != null)
		{
			Singleton<UnitProductionManager>.Instance.OnProductionStart -= new UnitProductionManager.ProductionUpdated(this.onProductionStart);
			Singleton<UnitProductionManager>.Instance.OnProductionFinish -= new UnitProductionManager.ProductionUpdated(this.onProductionFinishHandler);
		}
	}
	private void onProductionFinishHandler(int buildingID, Productions.Production production)
	{
		// The manager reports every building's productions, so only events for this building
		// count; moveDown still returns early while isProductionOn reports this building busy.
		bool isThisBuilding = buildingID == this._idEntity;
		if (isThisBuilding)
		{
			this.moveDown(true);
		}
	}
	private void onProductionStart(int buildingID, Productions.Production production)
	{
		// Raises only for this building and only if not already raised.
		bool mustMoveUp = buildingID == this._idEntity && !this._setted;
		if (mustMoveUp)
		{
			this.moveUp();
		}
	}
	private void onResearchStart(TID tid, TimePlanner plan)
	{
		// No id check is needed because the event comes from this lab itself.
		bool mustMoveUp = !this._setted;
		if (mustMoveUp)
		{
			this.moveUp();
		}
	}
	private void onResearchPause(bool paused)
	{
		bool researching = ((ResearchLab)this._bmEntity).isResearchingOn();
		// Any case other than paused while researching raises the label.
		if (paused && researching)
		{
			this.moveDown(true);
		}
		else
		{
			this.moveUp();
		}
	}
	private void onResearchFinish()
	{
		this.moveDown(true);
	}
	private bool moveBuilding(bool selected)
	{
		this.setPositionInMiddleTop();
		this.checkRequiredMoveAndMove();
		// Always reports true to the can-build listener.
		return true;
	}
	public void checkRequiredMoveAndMove()
	{
		// Only ever raises the label; several conditions may each call moveUp, which just cancels
		// the timer and sets the same position again. Lowering is left to moveDown.
		bool busy = this._bmEntity.getController().isCreating() || this._bmEntity.getController().isUpgrading() || this._bmEntity.getController().isRemoving();
		if (busy)
		{
			this.moveUp();
		}
		else
		{
			ResearchLab researchLab = this._bmEntity as ResearchLab;
			bool researching = researchLab != null && researchLab.isResearchingOn();
			if (researching)
			{
				this.moveUp();
			}
			// Checked for every kind, including a lab after its research check, using the building
			// id alone.
			bool productionRunning = !Singleton<UnitProductionManager>.Instance.isProductionPaused(this._bmEntity.getID());
			if (productionRunning)
			{
				this.moveUp();
			}
		}
	}
	public override void show()
	{
		bool created = !this._bmEntity.getController().isPreCreating();
		if (created)
		{
			this.checkRequiredMoveAndMove();
			base.show();
		}
	}
	private void setLevel()
	{
		int level = this._bmEntity.getCommonModel().getLevel();
		// For level 5 the label reads "Level 5".
		base.GetComponent<TMPro.TextMeshProUGUI>().text = "Level " + level;
	}
	private void upgradeLevel(bool finishOk = true)
	{
		this.setLevel();
		this.moveDown(true);
	}
	private void moveUp()
	{
		// Cancels a pending lowering so a queued setDown cannot drop the label after it is raised.
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(this._invokeIdLevel);
		this.setUp();
	}
	private void setUp()
	{
		base.transform.position = this._position + UnityEngine.Vector3.up * this._movingOffsetY;
		this._setted = true;
	}
	private void moveDownSingle()
	{
		this.moveDown(false);
	}
	private void moveDown(bool ok = true)
	{
		// Lowering waits while the building still produces or researches; the finish event of that
		// work calls moveDown again.
		bool isNotResearchLab = this._bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_RESEARCH_LAB;
		if (isNotResearchLab)
		{
			bool productionOn = Singleton<UnitProductionManager>.Instance.isProductionOn(this._bmEntity.getID());
			if (productionOn)
			{
				return;
			}
		}
		else
		{
			bool researching = (this._bmEntity as ResearchLab).isResearchingOn();
			if (researching)
			{
				return;
			}
		}
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(this._invokeIdLevel);
		// Schedules setDown after getTimeShowAndHide seconds and stores the new timer id for
		// moveUp or the next moveDown to cancel.
		this._invokeIdLevel = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), (double)this.getTimeShowAndHide(), new InvokeTimeFinish(this.setDown), (float)((double)this.getTimeShowAndHide())).id;
	}
	private void setDown()
	{
		base.transform.position = this._position;
		this._setted = false;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this._bmEntity != null)
		{
			this._bmEntity.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(this.moveBuilding));
			this._bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.moveUp));
			this._bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.moveDown));
			this._bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.upgradeLevel));
			this._bmEntity.getListenersInterface().removeStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(this.moveUp));
			this._bmEntity.getListenersInterface().removeFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(this.moveDownSingle));
			TID tid = this._bmEntity.getCommonModel().getTID();
			if (tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
			{
				DefenseArmy defenseArmy = (DefenseArmy)this._bmEntity;
				// Drops production manager subscriptions before detaching from the building's
				// register and unregister events.
				this.onRemoveListenersHandler();
				defenseArmy.OnRegisterListenersHandler -= new DefenseArmy.ListenersDependencies(this.onRegisterListenersHandler);
				defenseArmy.OnUnRegisterListenersHandler -= new DefenseArmy.ListenersDependencies(this.onRemoveListenersHandler);
			}
			else if (tid == TID.TID_BUILDING_BARRACK)
			{
				Barrack barrack = (Barrack)this._bmEntity;
				this.onRemoveListenersHandler();
				barrack.OnRegisterListenersHandler -= new Barrack.ListenersDependencies(this.onRegisterListenersHandler);
				barrack.OnUnRegisterListenersHandler -= new Barrack.ListenersDependencies(this.onRemoveListenersHandler);
			}
			else if (tid == TID.TID_BUILDING_SPELL_HOUSE)
			{
				SpellHouse spellHouse = (SpellHouse)this._bmEntity;
				this.onRemoveListenersHandler();
				spellHouse.OnRegisterListenersHandler -= new SpellHouse.ListenersDependencies(this.onRegisterListenersHandler);
				spellHouse.OnUnRegisterListenersHandler -= new SpellHouse.ListenersDependencies(this.onRemoveListenersHandler);
			}
			else if (tid == TID.TID_BUILDING_RESEARCH_LAB)
			{
				ResearchLab researchLab = this._bmEntity as ResearchLab;
				researchLab.OnRegisterListenersHandler -= new ResearchLab.ListenersDependencies(this.onRegisterListenersHandler);
				researchLab.OnUnRegisterListenersHandler -= new ResearchLab.ListenersDependencies(this.onRemoveListenersHandler);
			}
		}
	}
}
