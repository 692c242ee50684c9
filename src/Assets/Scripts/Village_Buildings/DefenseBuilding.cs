using UnityEngine;

public class DefenseBuilding : Building ,GarnoVik.Replay.ITMemoryStream{
    protected Regulator targetSelectionRegulator;
    protected Regulator visionUpdateRegulator;
    protected BuildingSensorMemory sensoryMem;
    protected BuildingTargetingSystem targSys;
    protected DefenseBuildingWeaponSystem weaponSys;
    protected DefenseBuildingStateMachine stateMachine;
    protected CombatRangeBehavior convatRangeBehavior;
    protected bool active = true;

    public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
    {
        bool ret = base.init(world, buildingInfo, team, cell, level, id);
        if (Singleton<SceneManager>.Instance.isScout() || Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            getListenersInterface().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
        }
        initDefense();
        
        return ret;
    }

    private void onEndBattleHandler()
    {
        stateMachine.setCurrentState(InactiveState.Instance);
    }

    void OnBuildingAttackFinishHandler()
    {
        Debug.Log("CALL");
        animSys.setAnim("attack_cool_down", 0);
    }

	protected virtual void startUpgrade()
	{
		active = false;
		sensoryMem.finalize();
		targSys.finalize();

		if( battleMap.getAttackManager() != null ){
			battleMap.getAttackManager().getBattleController().OnEndBattle -= onEndBattleHandler;
		}

        team.removeDefenseBuilding(this);

		// clear regulators
		targetSelectionRegulator = null;
		visionUpdateRegulator = null;

		// clear pointers
		sensoryMem = null;
		targSys = null;
		weaponSys = null;
		stateMachine = null;
		convatRangeBehavior = null;
	}

    public virtual void initDefense()
    {
        int attackRange = buildingModel.AttackRange;
        int minAttackRange = buildingModel.MinAttackRange;
        // this behavior defines the type of attacks desirable for this type of defense
        // in this case we are defining Archer attacks: ranged -> RangeAttackSegment
        convatRangeBehavior = new ArcherCombatRange( battleMap,string.Empty, attackRange, attackRange, minAttackRange);
        // this is the memory system that will be in charge of updating what units are visable to this defense and units that are not.
        sensoryMem = new BuildingSensorMemory(this, convatRangeBehavior);
        // this is in charge of selecting the visable unit from the sensory memory system and  
        // setting it as a target for this defense
        targSys = new BuildingTargetingSystem(this);

        // Instance regulators
        targetSelectionRegulator = new Regulator( 0.0f );
        visionUpdateRegulator = new Regulator( 0.0f );

        // Instance weapon system
        float attackSpeed = buildingModel.AttackSpeed;
        int damage = buildingModel.Damage;
	
        DefenseBuildingWeapon weapon = new DefenseBuildingWeapon(this, damage, 1/attackSpeed, false );
        weaponSys = new DefenseBuildingWeaponSystem(this, 0.0, 1.0, 0.0, weapon );

        // Instance States
    	stateMachine = new DefenseBuildingStateMachine( this );    
        if (Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            stateMachine.setCurrentState(DetectUnitsDefenseBuildingState.Instance);
            battleMap.getAttackManager().getBattleController().OnEndBattle += onEndBattleHandler;
        }
        else {
            // this is initialized to sleep and wait until an attack is issued
            stateMachine.setCurrentState(InactiveState.Instance);
        }
    }
    

    // Delegates update to FSM
    // FSM detection:
    // Detecting -> Sense units, target, and if target is found -> attacking  , runs on regulated intervals
    //           -> Call to sleep state -> Switch to Sleep
    // Sleeping -> Freeze , Only detect attack during cooldown
    //          -> Wait for cooldown to be over, then switch to Detecting
    public override void update(float dt)
    {
        stateMachine.update(dt);
    }

    public int getAttackRange()
    {
        return buildingModel.AttackRange;
    }

    // Getters
    public override TargetingSystem getTargetSys()
    {
        return targSys;
    }

    public override WeaponSystem getWeaponSys()
    {
        return weaponSys;
    }

    public override SensorMemory getSensorMem()
    {
        return sensoryMem;
    }

    public void detectUnits()
    {
        if( visionUpdateRegulator.isReady() )
        {
            sensoryMem.updateVision();
        }
    }

    public void targetUnits()
    {
        if( targetSelectionRegulator.isReady() )
        {
            targSys.update();
        }
    }

    public override void resetRegulators()
    {
        base.resetRegulators();
        if( active ){
            targetSelectionRegulator.reset();
            visionUpdateRegulator.reset();
        }
    }

    public void attackUnit()
    {
        weaponSys.takeAimAndShoot();
    }

    public DefenseBuildingStateMachine FSM
    {
        get { return stateMachine;}
    }

	public override void render ()
	{
		base.render ();

		getController().getAttackRangeRef().show(false);

		if( weaponSys != null ){
			weaponSys.render();
		}
	}

	/** Messaging **/
	public override bool handleMessage(Telegram msg)
	{
		if( base.handleMessage( msg ) ){
			return true;
		}

		switch(msg.msg)
		{
		case MessageType.Msg_YouKillMe:
			targSys.clearTarget();
			visionUpdateRegulator.setReady();
			targetSelectionRegulator.setReady();
				return true;

		case MessageType.Msg_UnitRemoved:
			{
				BattleMapGameEntity entity = (BattleMapGameEntity) msg.extraInfo;
				if( entity == targSys.getTarget() )
				{
					targSys.clearTarget();
					visionUpdateRegulator.setReady();
					targetSelectionRegulator.setReady();
				}
			}
			return true;
		case MessageType.Msg_Sleep:
			if( buildingModel.TID != TID.TID_BUILDING_DEFENSE_ARMY && buildingModel.TID != TID.TID_BUILDING_PVE_DEFENSE_ARMY)
            {
				stateMachine.changeState ( new FreezeDefenseBuildingState ( (float) msg.extraInfo ) ) ;
            }
			return true;

		case MessageType.Msg_IveBeenTransformed:
			{
				BattleMapGameEntity newGameEntity = (BattleMapGameEntity) msg.extraInfo;
				BattleMapGameEntity target = targSys.getTarget();
				int sender = msg.sender;
				if( target != null && target.getID () == sender ){
					targSys.setTarget( newGameEntity, false );
				}
			}
			return true;

		}
		return false;
	}

	public override void onGameClose ()
	{
		base.onGameClose ();

		if( active ){
			sensoryMem.finalize();
			targSys.finalize();

			if( battleMap.getAttackManager() != null && battleMap.getAttackManager().getBattleController() != null ){
				battleMap.getAttackManager().getBattleController().OnEndBattle -= onEndBattleHandler;
			}
		}
	}

	public override void destroy ()
	{
		base.destroy ();
		getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
	}

	public void SaveState (GarnoVik.Replay.GarnovikTMemoryStream memStream)
	{
		memStream.WriteString(buildingModel.Name);
		memStream.WriteString ( stateMachine.getCurrentState().ToString () );
    }

    public void RestoreState (GarnoVik.Replay.GarnovikTMemoryStream memStream)
	{
	}

	public void AssertState (GarnoVik.Replay.GarnovikTMemoryStream memStream)
	{
		memStream.LogAssertValue( buildingModel.Name, "DefenseBuilding::name", GarnoVik.Replay.MediaReplay.sb );
		memStream.LogAssertValue ( stateMachine.getCurrentState().ToString(), "DefenseBuilding::state", GarnoVik.Replay.MediaReplay.sb  );
	}
}
