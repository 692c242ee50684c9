/*
 * Runs the scripted tutorial battle. init builds a tutorial node next to the main player's map
 * cell, sends an army move there, sets a single earthquake spell and a small mana pool, and loads
 * the attack scene. Once the battle is up, startBattle arms five tutorial events and subscribes to
 * battle, spawn and death events. Each Update then picks one event from the current selection,
 * mana and living attackers. checkEvents runs the old event's finish method and the new event's
 * start method only when that choice changes, and onEndBattle stops the sequence and unsubscribes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialBattle : MonoBehaviour 
{
	public enum Events
	{
		NONE,
		EVENT1,
		EVENT2,
		EVENT3,
		EVENT4,
		EVENT5
	}

	#region attributes
	private TutorialDirector _tutDir;
	private AttackManager attackManager;

    public const int TUT_BASE_OFFSET_FROM_MP_X = 0;   //Offsets to know where is located the Tutorial base
    public const int TUT_BASE_OFFSET_FROM_MP_Y = 2;   //Starting position of the player

	[Header( "GUI Options" )]

	private int _handIndex = 0;
	public Vector3 _arrowOffset = Vector3.zero;

	public float _startingHandDelay = 1f;
	public Vector3 _startingHandPosition01 = Vector3.zero;
	public Vector3 _startingHandPosition02 = Vector3.zero;
	public Vector3 _startingHandPosition03 = Vector3.zero;

	public Vector3 _handOffset = Vector3.zero;

	[Header( "GUI startTime" )]
	public float _startBackgroundTime = 0.0f;
	public float _startOldGuyTime	  = 0.0f;
	public float _startTextBoxTime 	  = 0.0f;

	[Header( "GUI finishTime" )]
	public float _finishBackgroundTime 	= 0.0f;
	public float _finishOldGuyTime 		= 0.0f;
	public float _finishTextBoxTime 	= 0.0f;

	[Header( "Arrow BarbarianIcon" )]
	public Vector3 _arrowPosOnBarbarianIcon = Vector3.zero;
	public Vector3 _arrowMovOnBarbarianIcon = Vector3.zero;

	[Header( "Arrow LightingSpell" )]
	public Vector3 _arrowPosOnLightingSpell = Vector3.zero;
	public Vector3 _arrowMovOnLightingSpell = Vector3.zero;

	[Header("battle info")]
	public TID _unitsTID = TID.TID_FOOTMAN;
	public int _numUnits = 20;
	public int _unitLevel = 1;
	public int _initialMana = 2;

	/// <summary>
	/// Each flag stays true while its step can still be chosen by Update. startBattle sets all
	/// five, finishEvent1Delayed clears _event1, and startEvent4 clears _event2 and _event3.
	/// </summary>
	private bool _event1 		= false;
	private bool _event4		= false;
	private bool _event5 		= false;
	private bool _event2		= false;
	private bool _event3 		= false;
	/// <summary>
	/// Holds the event chosen on the previous frame, so checkEvents can detect a change by
	/// comparing it with _currentEvent.
	/// </summary>
	private Events _lastEvent	= Events.NONE;

	private Events _currentEvent 		= Events.NONE;

	/// <summary>
	/// These four flags are recomputed from the battle state and feed the event choice in Update.
	/// </summary>
	private bool AnyBarbarianAlive	 	= false;
	private bool barbarianSelected 		= false;
	private bool manaMoreThat1			= false;
	private bool lightingSelected		= false;
	
	private AttackItems _attackItems = null;
	private List<GameObject> _objectsToEnable = null;
	private bool _firstTime = true;

	public bool _clickable = false;
	private bool _finishBattle = false;
	private GameObject _barbarianIcon 	= null;

	/// <summary>
	/// Holds the id of the last planner registered by nextText or handCycle, so finishEvent5 can
	/// unregister it.
	/// </summary>
	private int _invokeId 				= -1;
	/// <summary>
	/// Both counters count only units whose team action is attack, and only between startBattle and
	/// onEndBattle.
	/// </summary>
	private int unitDead 				= 0;
	private int unitSpawn               = 0;

	//analytics
	private bool _eventSent = false;

    
	#endregion

    /// <summary>
    /// The static initializer takes one ID when the type is first used. The tutorial node, the move
    /// target and the battle scene all share this ID.
    /// </summary>
    public static string tutorialPlayerID = AdminID.getNextValidID().ToString();

    #region methods
    public void init()
	{
		_tutDir 	= GetComponent<TutorialDirector>();

        Player mainplayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        
        AvaliableUnitsForAttackSys playerUnits = mainplayer.getAttackAvaliableUnitsSys();
        SpellEquipped playerEquippeSpells = mainplayer.getSpellEquipped();
        AvaliableManaForAttackSys playerAvMana = mainplayer.getAvaliableManaSys();
        ResourceManager playerResources = mainplayer.getResourceM();

		UnitInfoController infoCtrlUnits = new UnitInfoController();

        // Builds the army description with _numUnits entries, each with a fresh ID, the same TID
        // and the same level.
        for (int i = 0; i < _numUnits; ++i)
        {
            infoCtrlUnits.addUnitInfo(AdminID.getNextValidID(), _unitsTID, _unitLevel);
        }

        string playerID = mainplayer.getPlayerInfo().getPlayerID();
        Point plCell = mainplayer.getPlayerInfo().getMapCell();
        // For example, a player cell of (10,10) with the offsets (0,2) places the tutorial node at
        // (10,12).
        Point newCell = plCell + new Point(TUT_BASE_OFFSET_FROM_MP_X, TUT_BASE_OFFSET_FROM_MP_Y);
        //Añadir la node de Tutorial, que nos ataca
        BigMapNodeInfo tutorialNode = createTutorialNode(newCell);
        Singleton<BigMap>.Instance.getGraph().addNodeInfo(tutorialNode);
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(tutorialNode);

        // Registers the army move from the player's cell to the tutorial node. The time passed is
        // now, plus the BIG_MAP_MOVE_WAIT_SEC global, plus the travel duration between the two
        // cells.
        BigMapUnitMoveInfo attackMove = Singleton<BigMap>.Instance.getMoveController().createAndRegisterUnitMove(AdminID.getNextValidID(),
                                        TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY,
                                        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(),
                                        playerID,
                                        playerID,
                                        tutorialPlayerID,
                                        plCell,
                                        newCell,
                                        BigMapMoveInfo.Action.SendInmediate,
                                            BigMapMoveInfo.Action.WaitThenReturn,
                                            SingletonEntity<GlobalTimePlanner>.Instance.nowSec() +
                                            BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue +
                                            BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY,
                                                                             plCell,
                                                                             newCell),
                                        infoCtrlUnits,
                                        true,
                                        null);

        playerUnits.sendUnitsMoveInfo(attackMove);

		// ATAQUE

        playerEquippeSpells.equipSpell(TID.TID_SPELL_EARTH_QUAKE, 0);
        // Slot 0 holds the earthquake spell and slots 1 to 3 are emptied, so the earthquake is the
        // only spell offered.
        for (int i = 1; i < 4; ++i)
        {
            playerEquippeSpells.equipSpell(TID.TID_NONE, i);
        }

        playerAvMana.setSpellHouseIDAndLvl(0, 1); // Escoger spell Tutorial.

        playerResources.setCurrentValue(EResource.MANA, _initialMana);
        // Setting both the current and the maximum value to _initialMana gives a full pool that
        // cannot grow beyond it.
        playerResources.setMaxValue(EResource.MANA, _initialMana);
   


        //Cargamos la escena
        Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(TutorialBattle.tutorialPlayerID,EScene.Attack));
		return;
	}

    /// <summary>
    /// Returns a node keyed by tutorialPlayerID at destCell, with a destroyed PVE node model at
    /// level 1.
    /// </summary>
    public static BigMapNodeInfo createTutorialNode(Point destCell)
    {
        BigMapNodeInfo info = new BigMapNodeInfo()
        {
            ID = tutorialPlayerID,
            cell = destCell,
            playerName = "Unknow",
            area = String.Empty,
            model = BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_PVE_DESTROYED, 1)
        };
        return info;
    }
    

	public void startBattle()
	{
        // Mana is set again here, so the fight begins with _initialMana whatever happened to the
        // resource between init and the battle start.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.MANA, _initialMana);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setMaxValue(EResource.MANA, _initialMana);

		_attackItems 		= Singleton<BattleMap>.Instance.getAttackManager().getAttackItems();
		// All five events start armed. EVENT1 has top priority in Update, so the first frame
		// starts the intro dialogue.
		_event1 			= _event2 = _event3 = _event4 = _event5 = true;
		enabled 			= true;

		// Disable Cloud Transition
		if( Singleton<SceneManager>.Instance.getTransition().getCloudsController() != null )
		{
			Singleton<SceneManager>.Instance.getTransition().getCloudsController().setPlayInstantly( false );
			Singleton<SceneManager>.Instance.getTransition().getCloudsController().openClouds();
		}

		attackManager = Singleton<BattleMap>.Instance.getAttackManager();
		// The unit events are static on BattleMapGameEntity. onEndBattle removes these handlers,
		// so this object stops receiving spawn and death calls once the battle ends.
		attackManager.getBattleController().OnEndBattle 	+= onEndBattle;
		BattleMapGameEntity.UnitPostSpawnEvent 				+= onUnitSpawnHandler;
		BattleMapGameEntity.UnitDiedEvent         			+= onUnitDiedHandler;
	}

	private void onEndBattle()
	{
		// NONE, together with _finishBattle, stops Update from choosing any new event. The next
		// checkEvents then finishes the active event and calls noEvent.
		_currentEvent = Events.NONE;
		_finishBattle = true;
		
		if( _tutDir != null )
		{
			_tutDir.onFinishBattle();
		}
		
		CustomEventsSystem.sendEvent_tutorial_step03_endbattle();

		attackManager.getBattleController().OnEndBattle -= onEndBattle;
		BattleMapGameEntity.UnitPostSpawnEvent 			-= onUnitSpawnHandler;
		BattleMapGameEntity.UnitDiedEvent         		-= onUnitDiedHandler;

		_tutDir.hideAll( true );
	}


	private void onUnitSpawnHandler( Unit u )
	{
		if( u.getTeamAction() == TeamAction.attack )
		{
			unitSpawn++;
			// AnyBarbarianAlive only turns true once more than five attacking units have spawned.
			// For example, the sixth spawn sets it.
			AnyBarbarianAlive = unitSpawn > 5;
		}

		// _eventSent limits the spawn analytics event to the first attacking spawn.
		if( !_eventSent && u.getTeamAction() == TeamAction.attack && unitSpawn >= 1 )
		{
			_eventSent = true;
			CustomEventsSystem.sendEvent_tutorial_step02_spawn_units();
		}
	}

	private void onUnitDiedHandler( Unit u )
	{
		if( u.getTeamAction() == TeamAction.attack )
		{
			unitDead++;
			// The flag becomes false when deaths catch up with spawns. For example, with 6 spawned
			// and 6 dead it is false, and with 6 and 5 it is true.
			AnyBarbarianAlive = unitDead == unitSpawn ? false : true;
		}
	}

	private void Update()
	{
		if (!enabled) return;

		// A unit selection clears lightingSelected, and a spell selection clears
		// barbarianSelected. With neither selected, both keep their previous values.
		if( _attackItems != null )
		{
			if( _attackItems.getItemSelected() as UnitItem != null )
			{
				barbarianSelected 	= _attackItems.getItemSelected().getTID() == TID.TID_FOOTMAN 	? true : false;
				lightingSelected 	= false;
			}
			else if( _attackItems.getItemSelected() as SpellItem != null )
			{
				lightingSelected 	= _attackItems.getItemSelected().getTID() == TID.TID_SPELL_EARTH_QUAKE ? true : false;
				barbarianSelected 	= false;
			}

			manaMoreThat1	= _attackItems.getCurrentMana() 		> 0 	? true : false;
		}

		// The first matching case in this order wins. For example, with EVENT1 done, mana above 0
		// and no spell selected, EVENT2 is chosen. Selecting the earthquake then moves to EVENT3.
		// EVENT4 and EVENT5 are reached only when the EVENT2 and EVENT3 cases fail, and then
		// depend on the footman selection.
		if( !_finishBattle )
		{
			if( _event1 )
				_currentEvent = Events.EVENT1;
			else if( _event2 && !lightingSelected && manaMoreThat1 )
				_currentEvent = Events.EVENT2; 
			else if( _event3 && lightingSelected && manaMoreThat1 )
				_currentEvent = Events.EVENT3;
			else if( _event4 && !barbarianSelected && !AnyBarbarianAlive )
				_currentEvent = Events.EVENT4;
			else if( _event5 && barbarianSelected && !AnyBarbarianAlive )
				_currentEvent = Events.EVENT5;
			else
				_currentEvent = Events.NONE;
		}

		checkEvents();

		// This is stored after checkEvents, so the next frame compares against the event that was
		// just started.
		_lastEvent = _currentEvent;
	}
		
	public void checkEvents()
	{
		// On a change, the old event is always finished before the new one starts. A change to
		// NONE hides every tutorial element through noEvent.
		if( _lastEvent != _currentEvent )
		{
			// Finish LastEvent
			switch( _lastEvent ) 
			{
			case Events.EVENT1:
				finishEvent1();
				break;
			case Events.EVENT2:
				finishEvent2();
				break;
			case Events.EVENT3:
				finishEvent3();
				break;
			case Events.EVENT4:
				finishEvent4();
				break;
			case Events.EVENT5:
				finishEvent5();
				break;
			}

			// Start new Event
			switch( _currentEvent )
			{
			case Events.EVENT1:
				startEvent1();
				break;
			case Events.EVENT2:
				startEvent2();
				break;
			case Events.EVENT3:
				startEvent3();
				break;
			case Events.EVENT4:
				startEvent4();
				break;
			case Events.EVENT5:
				startEvent5();
				break;
			case Events.NONE:
				noEvent();
				break;
			}
		}
	}

	public void startEvent1()
	{
		// Start first tutorial part
		GameObject obj = null;

		obj = GameObject.Find( "EndBattleButton" );
		if( obj != null )
			obj.SetActive( true );

		//Disable UI Elements
		obj = GameObject.Find( "GoldCounter"         		);	if( obj != null ) obj.SetActive( false );
		// These counters and panels are hidden for the whole tutorial. A missing object is simply
		// skipped.
		obj = GameObject.Find( "FoodCounter"         		);	if( obj != null ) obj.SetActive( false );
		obj = GameObject.Find( "GoldCounterEnemy"    		);	if( obj != null ) obj.SetActive( false );
		obj = GameObject.Find( "FoodCounterEnemy"    		);	if( obj != null ) obj.SetActive( false );
		obj = GameObject.Find( "TreasureCounter01"   		);	if( obj != null ) obj.SetActive( false );
		obj = GameObject.Find( "TreasureCounter02"   		);	if( obj != null ) obj.SetActive( false );
		obj = GameObject.Find( "TreasureCounter03"   		);	if( obj != null ) obj.SetActive( false );
		obj = GameObject.Find( "StarCounter"         		);	if( obj != null ) obj.SetActive( false );
		obj = GameObject.Find( "PreBattle"           		);	if( obj != null ) obj.SetActive( false );
		obj = GameObject.Find( "EndBattleButton"     		);	if( obj != null ) obj.SetActive( false );
		
		// Disable Packs
		GameObject.Find( "AttackGUIManager" ).transform.Find( "HUD/Texts" ).gameObject.SetActive( false );

		// Set battle forever!
		Singleton<BattleMap>.Instance.getAttackManager().getBattleController().getBattleInfo().setCurSec( int.MaxValue );

		// Disable Active Game Objet
		_objectsToEnable = new List<GameObject>();

		// The icon name is "Spawn" followed by the enum's name. The icon stays hidden until
		// finishEvent3 shows it after the spell step.
		_barbarianIcon = GameObject.Find( "Spawn" + TID.TID_FOOTMAN ); 
		_barbarianIcon.SetActive( false );

		obj = GameObject.Find( "HUD" 						);
		obj.SetActive( false ); 
		_objectsToEnable.Add( obj );

		obj = GameObject.Find( "UnitsButtonsManager" 		);
		obj.SetActive( false ); 
		_objectsToEnable.Add( obj );

		obj = GameObject.Find( "AttackingHUD" 				);
		if( obj != null ) obj.SetActive( false ); 

		TutorialEventModel tutorialEventModel = BaseModel<TutorialEventModel>.FindByName ("Battle Caged old guy 1", 1);

		// The model's StartDelay is added onto the fields themselves. For example, a StartDelay of
		// 1.5 turns a _startBackgroundTime of 0.5 into 2.0, and a second call would add 1.5 again.
		_startBackgroundTime = _startBackgroundTime + tutorialEventModel.StartDelay;
		_startOldGuyTime     = _startOldGuyTime     + tutorialEventModel.StartDelay;
		_startTextBoxTime    = _startTextBoxTime    + tutorialEventModel.StartDelay;

		_tutDir.showBackground( true, _startBackgroundTime );
		_tutDir.showOldGuyCagedImage( true, _startOldGuyTime );
		
		// enableClickable is scheduled 0.1 seconds before nextText, so _clickable is already true
		// when nextText checks it and the first line of text appears.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(), _startTextBoxTime - 0.1f, new InvokeTimeFinish( enableClickable ), _startTextBoxTime - 0.1f );
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(), _startTextBoxTime, new InvokeTimeFinish( nextText ), _startTextBoxTime );

		_attackItems.setSelectedIndx( -1 );
		lightingSelected = false;
	}

	public void finishEvent1()
	{
		// While _event1 is true, Update keeps selecting EVENT1, so this body runs from nextText.
		// The later call from checkEvents comes after finishEvent1Delayed has cleared _event1 and
		// returns at once.
		if( !_event1 ) return;

		_clickable = false;
		_tutDir.showTextBox( false, _finishTextBoxTime, false );
		_tutDir.showOldGuyCagedImage( false, _finishOldGuyTime );

		float prevBackgroundTime = _tutDir.getBackground().getAnimationTime();
		// The background gets a 0.3 second animation time before it is hidden. finishEvent1Delayed
		// then runs after _finishBackgroundTime.
		_tutDir.getBackground().setAnimationTime( 0.3f );
		_tutDir.showBackground( false, 0 );
        
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( 
            AdminID.getNextValidID(), 
            _finishBackgroundTime, 
            new InvokeTimeFinish( finishEvent1Delayed ), 
            _finishBackgroundTime );

		GameObject obj = GameObject.Find( "AttackingHUD" );
		if( obj != null )
		{
			obj.SetActive( false );
		}
	}

	public void finishEvent1Delayed()
	{
		_tutDir.getBackground().setAnimationTime( 0.3f );
		_tutDir.showTextBox( false, 0, true );

		// This restores the HUD and the unit buttons hidden in startEvent1. Clearing _event1
		// afterwards lets Update move on to the spell steps.
		foreach( GameObject obj in _objectsToEnable )
		{
			obj.SetActive( true );
		}

		_event1 	= false;
		_clickable 	= true;

		GameObject ohudObj = GameObject.Find( "AttackingHUD" );
		if( ohudObj != null )
		{
			ohudObj.SetActive( false );
		}
	}

	public void startEvent2()
	{
		Transform icon 		= GameObject.Find( "Spawn" + TID.TID_SPELL_EARTH_QUAKE).transform as RectTransform;	// Spawn Icon
		Vector3 position 	= (Vector3)_arrowOffset + icon.position;

		// Moves the arrow from the icon's pivot to its top-left corner, in world units. For
		// example, a width of 100 at a lossy scale of 0.5 shifts it 25 to the left. The height is
		// scaled the same way to shift it up.
		position += -Vector3.right * ( ( icon as RectTransform ).sizeDelta.x * 0.5f ) * icon.lossyScale.x + Vector3.up 	 * ( ( icon as RectTransform ).sizeDelta.y * 0.5f ) * icon.lossyScale.y ;

		// A zero x and y for the movement leaves whatever arrow movement the director already has.
		if( _arrowMovOnLightingSpell.x != 0 || _arrowMovOnLightingSpell.y != 0 )
		{
			_tutDir.setArrowScreenMovement( (Vector2)_arrowMovOnLightingSpell );
		}

		_tutDir.setArrowPosition( position + _arrowPosOnLightingSpell );
		_tutDir.showArrow( true, 0, false );
	}

	public void finishEvent2()
	{
		_tutDir.showArrow( false, 0, true );
	}

	public void startEvent3()
	{
        System.Collections.Generic.IList<Building> archerTowers = Singleton<BattleMap>.Instance.getAllBuidingsByType( TID.TID_BUILDING_MINI_ARCHER_TOWER );
        System.Collections.Generic.IList<Building> spellTargetBuildings = Singleton<BattleMap>.Instance.getAllBuidingsByType( TID.TID_BUILDING_PVE_DEFENSE_ARMY );

        // Only the first archer tower is used. Disabled defense buildings are skipped, and the
        // closest remaining one is picked by squared distance.
        Vector2 posArcherTower      = archerTowers[0].getCenter();
        Vector2 posCenterTarget     = (Vector2)Vector3.zero; // central building of target
        float distCenterTarget = float.MaxValue;                // distance to the goal central position
        float currCenterTarget = 0f;

        for( int i = 0; i < spellTargetBuildings.Count; i++ )
        {
            if ( spellTargetBuildings[i].isDisabled() )
                continue;
            
            currCenterTarget = (posArcherTower - spellTargetBuildings[i].getCenter() ).sqrMagnitude;
			
			if( currCenterTarget < distCenterTarget )
			{
				distCenterTarget 	= currCenterTarget;
				posCenterTarget 	= spellTargetBuildings[i].getCenter();
			}
		}

        // The hand goes to the midpoint between the tower and the chosen target. For example,
        // (10,4) and (2,8) give (6,6). If every target is disabled, posCenterTarget stays zero and
        // the hand lands at half the tower's position.
        posCenterTarget += posArcherTower;
        posCenterTarget *= 0.5f;

		_tutDir.showHand( true );
		_tutDir.setHandPosition( posCenterTarget );
		_tutDir.startHandAnimation();
        
	}
    
    
	public void finishEvent3()
	{
		_tutDir.showHand( false );

		// Leaving EVENT3 sends the spell-cast analytics event and shows the footman icon, so the
		// unit steps can begin.
		CustomEventsSystem.sendEvent_tutorial_step01_castspell();
		_barbarianIcon.SetActive( true   );
	}
	
	public void startEvent4()
	{
		// Clearing these makes EVENT2 and EVENT3 impossible from now on, so the spell hints never
		// return.
		_event2 = false;
		_event3 = false;

		GameObject obj = GameObject.Find( "AttackingHUD" );
		if( obj != null )
		{
			obj.SetActive( false );
		}

		Transform icon 		= _barbarianIcon.transform as RectTransform;		// Spawn footman Icon
		Vector3 position 	= (Vector3)_arrowOffset + icon.position;
		// Unlike startEvent2, the arrow goes to the icon's top-right corner, because the width
		// offset is added to the right.
		position += Vector3.right * ( ( icon as RectTransform ).sizeDelta.x * 0.5f ) * icon.lossyScale.x + Vector3.up 	 * ( ( icon as RectTransform ).sizeDelta.y * 0.5f ) * icon.lossyScale.y ;

		_tutDir.showArrow( true, 0, false );
		
		if( _arrowMovOnBarbarianIcon.x != 0 || _arrowMovOnBarbarianIcon.y != 0 )
		{
			_tutDir.setArrowScreenMovement( (Vector2)_arrowMovOnBarbarianIcon );
		}

		_tutDir.setArrowPosition( position );
	}

	public void finishEvent4()
	{
		_tutDir.showArrow( false, 0, true );
	}

	public void startEvent5()
	{
		// Starts the hand at the first of the three configured positions.
		_handIndex = 1;
		_tutDir.setHandPosition( _startingHandPosition01 );
		_tutDir.startHandAnimation();
		_tutDir.showHand( true );
	}

	public void finishEvent5()
	{
		_tutDir.showHand( false );
		// This stops any planner still registered under _invokeId, including the repeating
		// handCycle.
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner( _invokeId );
	}

	public void noEvent()
	{
		_tutDir.hideAll( true );
	}
	
	public void nextText()
	{
		// Taps are ignored until enableClickable has run, which paces the text against the text
		// box animation.
		if( !_clickable ) return;

		if( _event1 )
		{
			// When setText returns false, the dialogue ends through finishEvent1. Otherwise the
			// box is shown, taps are blocked, and a planner for enableClickable is registered from
			// the text box animation time.
			if( !_tutDir.setText( "Battle Caged old guy 1", 0.15f, false ) )
			{
				finishEvent1();
			}
			else
			{
				_clickable = false;
				_tutDir.showTextBox( true, 0, false );
				// The planner id is kept in _invokeId, so finishEvent5 can unregister it.
				_invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(), _tutDir.getTextBox().getAnimationTime() * 2.0f, new InvokeTimeFinish( enableClickable ), _tutDir.getTextBox().getAnimationTime() ).id;
			}
		}
	}

	public Events getCurrentEvent()
	{
		return _currentEvent;
	}

	public void enableClickable()
	{
		_clickable = true;
	}

	private void handCycle ()
	{
		if ( _handIndex == 1 )
			_tutDir.setHandPosition ( _startingHandPosition01 );
		else if ( _handIndex == 2 )
			_tutDir.setHandPosition ( _startingHandPosition02 );
		else if ( _handIndex == 3 )
			_tutDir.setHandPosition ( _startingHandPosition03 );
		
		// The index cycles 1, 2, 3 and then back to 1. For example, after position 3 it resets to
		// 1.
		_handIndex = _handIndex + 1 > 3 ? 1 : _handIndex + 1;
		
		_tutDir.startHandAnimation ();
		_tutDir.showHand ( true );
		
		// Re-registers itself every _startingHandDelay seconds, storing the id so finishEvent5 can
		// stop the loop.
		_invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(), _startingHandDelay, new InvokeTimeFinish( handCycle ), _startingHandDelay ).id;
	}

	#endregion
}
