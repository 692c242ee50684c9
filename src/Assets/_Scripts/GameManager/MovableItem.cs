/*
 * Drives one moving object on the big map, such as a scout, army, moving base or resource caravan,
 * from its BigMapMoveInfo through a small state machine: NotStarted, GoToDest or GoToOrigin,
 * WaitAtDest, then ToBeDestroyed. The game loop must call update each frame. It first advances the
 * state, reading time from GlobalTimePlanner, and then calls updateItem, which places the sprite
 * along the route and raises OnTimeChanged about once a second. Arrival at the destination may
 * relocate map nodes for an Occupy move. Otherwise the item swaps in a return move that ends in
 * Destroy. Final arrival hands surviving units or caravan loot to the main player, hides the
 * object and schedules its removal. refreshState overwrites the shared move info in place with
 * server-broadcast values and rebuilds the visuals.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


using Object = System.Object;

public class MovableItem : BaseGameEntity 
{
	public const float MOVABLE_ITEM_BOUNDING_RADIUS = 0.5f;
	/// <summary>
	/// Seconds an item stays hidden in ToBeDestroyed before update asks the move controller to
	/// remove it.
	/// </summary>
	public const int MOVABLE_ITEM_PAST_DEAD_ZONE_SEC = 10;
	public BigMapMoveInfo moveInfo;

	/// <summary>
	/// Set from MOVABLE_ITEM_BOUNDING_RADIUS in init and only read back through getBoundingRadius.
	/// </summary>
	protected float boundingRad;
	protected BigMap bigMap;
	protected IList<AnimatorSystem> animSys;
	protected SpriteRenderer[] spRenderers;
	private bool hasOtherSpRenderers;
	/// <summary>
	/// The route endpoints are pulled 0.6 world units inward from the origin and destination cells.
	/// For example, an origin at (0,0) and a destination at (10,0) give startP (0.6,0) and endPos
	/// (9.4,0).
	/// </summary>
	private Vector2 endPos;
	private Vector2 startP;
	private bool _selected;
	private bool _cameraFollow;
	
	private TouchCameraInertiaTest _camera;
	/// <summary>
	/// Countdown to the next OnTimeChanged call. Setting it to 0 makes the next updateItem call in
	/// a moving or waiting state fire the event at once.
	/// </summary>
	private float secElapsed;
	private MovableItemLine bigMapQuadStepsLine;
	private MoveController moveController;
	/// <summary>
	/// Makes the WaitAtDest branch of updateItem snap to endPos only once per wait.
	/// </summary>
	private bool waitAtDestPosSetted = false;
	/// <summary>
	/// Id of the GlobalTimePlanner entry that enables camera follow. OnDestroy unregisters it when
	/// it is positive.
	/// </summary>
	private int _invokeId;

	public event BigMapMoveStateChanged OnBigMapMoveArrivedAtOrigin;
	public event BigMapMoveStateChanged OnBigMapMoveArrivedAtDest;
	public event BigMapMoveStateChanged OnBigMapMoveCanceled;
	public event BigMapMoveStateChanged OnBigMapMoveRecall;
	public event MovableItemSelectedChanged OnMovableItemSelectedChanged;
	public event TimeChanged OnTimeChanged;
	public delegate void BigMapMoveStateChanged();
	public delegate void MovableItemSelectedChanged(bool selected);
	public delegate void TimeChanged(string newTime);

	/// <summary>
	/// Uses elapsedMove/durationMove to place the item, so a move restored mid-route starts at its
	/// saved progress. For unit TIDs, setAnimation walks animSys, so loadAnimations must already
	/// have run. Always returns true.
	/// </summary>
	public bool init(BigMap bigmap, BigMapMoveInfo moveInfo, int ID)
	{
		init(ID);
		this.moveInfo = moveInfo;

		moveController = bigmap.getMoveController();
		this.boundingRad = MOVABLE_ITEM_BOUNDING_RADIUS;
		this.bigMap = bigmap;
		_camera = Camera.main.GetComponent<TouchCameraInertiaTest>();
		
		this.bigMapQuadStepsLine = GameObject.Instantiate(Resources.Load<GameObject>("items/big_map/BigMapQuadStepsLine")).GetComponent<MovableItemLine>();
		bigMapQuadStepsLine.init(this);
		
		#region position & visual initialization
		Vector2 originWorldSpacePos = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 destWorldSpacePos = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 direction = (destWorldSpacePos-originWorldSpacePos).normalized;
		startP = originWorldSpacePos+direction*0.6f;
		endPos = destWorldSpacePos-direction*0.6f;
		
		// Fraction of the route done. For example, 30 elapsed of 60 seconds gives 0.5, which
		// places the item halfway between startP and endPos.
		var startPos = moveInfo.elapsedMove / moveInfo.durationMove;
		Vector2 pos = startP + (endPos - startP) * startPos;
		setPos(pos);
		
		if (this.moveInfo.moveTID==TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT 
			|| this.moveInfo.moveTID==TID.TID_BIG_MAP_MOVABLE_BASE 
			|| this.moveInfo.moveTID==TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY)
		{
			// A move whose progress has already reached the end shows idle instead of walking.
			if (startPos<1)
				setAnimation("walk");
			else
				setAnimation("idle");
		}
		#endregion
		
		waitAtDestPosSetted = false;
		GUIMarchButtonsDispatcher.dispatchMove(this);
		return true;
	}

	public void update(float dt) {
		#region update/ handle complete move info which could trigger change of state
		switch (moveInfo.moveState)
		{
		case BigMapMoveInfo.MoveState.NotStarted: {
			// SendWhenBigMapLoads waits until the big map is open. The other two start actions
			// begin on the first update.
			bool startAction = ( (moveInfo.actionOnStart == BigMapMoveInfo.Action.ReadyToSend) || (moveInfo.actionOnStart == BigMapMoveInfo.Action.SendInmediate) ||
				( (moveInfo.actionOnStart == BigMapMoveInfo.Action.SendWhenBigMapLoads) && bigMap.bigMapOpen));
			if (startAction) {
				// Selection only happens with the map open, for the main player's moves, and when
				// the controller reports that this move id still needs selecting. It clears any
				// other selection first.
				if (bigMap.bigMapOpen && moveController.needToSelect(moveInfo.moveID) && moveInfo.isMainPlayer()) {
					TouchOnBigMap tb = GameObject.Find("TouchOnBigMap").GetComponent<TouchOnBigMap>();
					tb.unselectAll();
					tb.setMovementSelected(this);
				}
				moveInfo.moveState = moveInfo.toDest() ? BigMapMoveInfo.MoveState.GoToDest : BigMapMoveInfo.MoveState.GoToOrigin;
			}
			break;
		}
		case BigMapMoveInfo.MoveState.GoToDest:
		case BigMapMoveInfo.MoveState.GoToOrigin:
			// Moves that don't end in Destroy are timed to arrive BIG_MAP_MOVE_WAIT_SEC before
			// completeTime, leaving that span for WaitAtDest. Destroy moves run right up to
			// completeTime. In both cases progress reaches durationMove once remainingTimeSec of
			// the target time is zero or less.
			if (moveInfo.actionOnComplete != BigMapMoveInfo.Action.Destroy) {
				float captureTimetSec = BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC").FloatValue;
				moveInfo.elapsedMove = moveInfo.durationMove - (float) SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(moveInfo.completeTime - captureTimetSec);
			}
			if (moveInfo.actionOnComplete == BigMapMoveInfo.Action.Destroy) {
				moveInfo.elapsedMove = moveInfo.durationMove - (float) SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(moveInfo.completeTime);
			}
			// waitAtDest switches the state away from GoToDest/GoToOrigin, so it runs once per
			// arrival. arrivedAtOrigin does the same by setting ToBeDestroyed.
			if (moveInfo.elapsedMove >= moveInfo.durationMove) {
				if (moveInfo.actionOnComplete != BigMapMoveInfo.Action.Destroy) {
					waitAtDest();
				}
				if  (moveInfo.actionOnComplete == BigMapMoveInfo.Action.Destroy){
					// movement ended need to be destroyed
					arrivedAtOrigin();
				}
			}
			break;
		case BigMapMoveInfo.MoveState.WaitAtDest: {
			double remainingTime = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(moveInfo.completeTime);
			// Once the wait has passed, an Occupy move ends in place. Any other move is replaced
			// by a return trip.
			if (remainingTime < 0 && moveInfo.actionOnComplete == BigMapMoveInfo.Action.Occupy) {
				arrivedAtOrigin();
			} else if (remainingTime < 0) {
				// This cast requires every non-Occupy move that reaches WaitAtDest to be a
				// BigMapUnitMoveInfo. Other types throw InvalidCastException here.
				var bigMapUnitMoveInfo = (BigMapUnitMoveInfo) moveInfo;
				double completeTimeSec = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BigMapExtensions.getDuration(moveInfo.moveTID, moveInfo.origin, moveInfo.dest);
				// The return move swaps origin and destination cells and node ids, starts as
				// ReadyToSend, ends in Destroy, keeps the same units, and gets a completion time
				// of now plus the route duration.
				BigMapMoveInfo persistentMoveInfoCopy =
					moveController.getBigMapMovesFactory().createBigMapUnitMoveInfo(getID(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), 
					                                                       moveInfo.nodeDestinationID, moveInfo.nodeOriginID, 
					                                                       moveInfo.dest, moveInfo.origin, BigMapMoveInfo.Action.ReadyToSend, 
					                                                       BigMapMoveInfo.Action.Destroy, 
					                                                       completeTimeSec,
					                                                       bigMapUnitMoveInfo.unitInfoController, 
					                                                       moveInfo.moveTID, null);
				// The copy replaces the current move at the same index in the controller's list.
				moveController.updateMoveInfoAt(moveController.indxOfMoveInfo(moveInfo.moveID), persistentMoveInfoCopy);
			}
			break;
		}
		case BigMapMoveInfo.MoveState.ToBeDestroyed:
			// completeTime here is the arrival time plus MOVABLE_ITEM_PAST_DEAD_ZONE_SEC, set by
			// arrivedAtOrigin. Returning skips updateItem for the hidden object.
			if (SingletonEntity<GlobalTimePlanner>.Instance.isComplete(moveInfo.completeTime)) {
				moveController.removeAndDestroyMovableItem(moveInfo);
			}
			return;
		}
		#endregion
		updateItem(dt);
	}

	/// <summary>
	/// Sets WaitAtDest first, so the next update goes straight to the wait branch. Node relocation
	/// happens only while the big map is open.
	/// </summary>
	private void waitAtDest() {
		moveInfo.moveState = BigMapMoveInfo.MoveState.WaitAtDest;
		if (bigMap.bigMapOpen) {
			completeMovement();
			if (moveInfo.actionOnComplete == BigMapMoveInfo.Action.Occupy) {
				if (moveInfo.isMainPlayer()) {
					string originID = moveInfo.nodeOriginID;
					// For the main player, the flag node is removed and the origin node's info is
					// reused at the destination cell. The player's stored map cell then follows
					// it.
					Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().removeFlagNode();
					var flagNodeInfo = bigMap.getGraph().getNodeInfo(originID);
					bigMap.getGraph().removeRepresentationOrDestroyNode(originID);
					flagNodeInfo.cell = moveInfo.dest;
					bigMap.createAndAddBigMapNode(flagNodeInfo);
					Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setMapCell(moveInfo.dest);
				} else {
					// For other players, any node already at the destination cell is removed
					// before the node found at the origin cell is re-created there.
					var bigMapNodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(moveInfo.dest);
					if (bigMapNodeInfo != null) {
						Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapNodeInfo.ID);
					}
					var moveOriginNodeInfo = bigMap.getGraph().getNodeInfo(moveInfo.origin);
					if (moveOriginNodeInfo != null) {
						bigMap.getGraph().removeRepresentationOrDestroyNode(moveOriginNodeInfo.ID);
						moveOriginNodeInfo.cell = moveInfo.dest;
						bigMap.createAndAddBigMapNode(moveOriginNodeInfo);
					}
				}
			}
		}

		if (moveInfo.moveTID==TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT 
			|| moveInfo.moveTID==TID.TID_BIG_MAP_MOVABLE_BASE 
			|| moveInfo.moveTID==TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY)
			setAnimation("idle");
		
		// PVE scenario -------------------------------
		if (!Singleton<GameInfo>.Instance.playingTutorial)
		if (moveInfo.isMainPlayer()) {
			// Plays only for the main player's moves and not during the tutorial.
			Singleton<BattleMap>.Instance.addEffectAndPlay("Unit Arrived");
		}
		// PVE scenario -------------------------------
		
		if (OnBigMapMoveArrivedAtDest != null)
			OnBigMapMoveArrivedAtDest();
	}

	/// <summary>
	/// Marks the move for removal MOVABLE_ITEM_PAST_DEAD_ZONE_SEC seconds from now and clears the
	/// selection flag without raising OnMovableItemSelectedChanged.
	/// </summary>
	private void arrivedAtOrigin()
	{
		moveInfo.moveState = BigMapMoveInfo.MoveState.ToBeDestroyed;
		moveInfo.completeTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + MOVABLE_ITEM_PAST_DEAD_ZONE_SEC;
		_selected = false;
		
		// Rewards are applied before listeners are told and before the object is deactivated.
		onBigMapMoveCompletedHandler(moveInfo);
		
		if (OnBigMapMoveArrivedAtOrigin != null)
			OnBigMapMoveArrivedAtOrigin();
		
		// Hiding the object and its step line leaves them in place until update removes them
		// through the move controller.
		gameObject.SetActive(false); 
		bigMapQuadStepsLine.gameObject.SetActive(false);

		// PVE scenario -------------------------------
		if (moveInfo.moveTID==TID.TID_BIG_MAP_MOVABLE_RESOURCE) 
		if (moveInfo.isMainPlayer())
			Singleton<BattleMap>.Instance.addEffectAndPlay("Caravan Arrived");
		// PVE scenario -------------------------------
	}


	
	/// <summary>
	/// Visuals only change while the big map is open. The one-second OnTimeChanged countdown keeps
	/// running with the map closed. Other states do nothing.
	/// </summary>
	public void updateItem(float dt)
	{
		#region update position
		switch (moveInfo.moveState)
		{
		case BigMapMoveInfo.MoveState.GoToDest:
		case BigMapMoveInfo.MoveState.GoToOrigin: {
			if (bigMap.bigMapOpen) {
				float startPos = moveInfo.elapsedMove / moveInfo.durationMove;
				Vector2 pos = startP + (endPos - startP) * startPos;
				setPos(pos);

				// update sprite animations
				if (animSys != null) {
					for (int i=0; i<animSys.Count; i++)
						animSys[i].update(dt);
				}
				
				// Camera tracking needs both selection and _cameraFollow, which setCameraFollow
				// may enable only after a short delay.
				if (_selected && _cameraFollow) {
					_camera.moveCameraToPosition(getPos());
				}
				bigMapQuadStepsLine.update(dt);
			}
			// also calculates one sec passsed used below
			secElapsed -= dt;
			if (secElapsed < 0f) {
				secElapsed = 1f;
				// The shown time is one second above the remaining time. For example, 4.3 seconds
				// left is passed as 5.3.
				OnTimeChanged(TimeUtils.getTimeString(moveInfo.durationMove - moveInfo.elapsedMove + 1f));
			}
			break;
		}
		case BigMapMoveInfo.MoveState.WaitAtDest:
			if (bigMap.bigMapOpen) {
				if (!waitAtDestPosSetted) {
					waitAtDestPosSetted = true;
					setPos(endPos);
				}
				bigMapQuadStepsLine.update(dt);
			}
			// also calculates one sec passsed used below
			secElapsed -= dt;
			if (secElapsed < 0f) {
				secElapsed = 1f;
				double time = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(moveInfo.completeTime);
				// Negative remaining time is clamped to 0, so the display bottoms out at one
				// second.
				time = time > 0? time : 0;
				OnTimeChanged(TimeUtils.getTimeString(time+1));
			}
			break;
		}
		#endregion
	}


	/// <summary>
	/// Returns whole seconds, truncated toward zero, for moving and waiting states, and 0 for any
	/// other state. For example, a duration of 60 with 55.4 elapsed gives (int)5.6 = 5.
	/// </summary>
	public int getTimeSec () {
		int timeSec = 0;

		switch (moveInfo.moveState) {
		case BigMapMoveInfo.MoveState.GoToDest:
		case BigMapMoveInfo.MoveState.GoToOrigin:
			timeSec = (int)(moveInfo.durationMove - moveInfo.elapsedMove + 1);
			break;
		case BigMapMoveInfo.MoveState.WaitAtDest:
			double time = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(moveInfo.completeTime);
			// A wait time that is zero or less is reported as 1, matching the lowest value
			// updateItem shows.
			time = time > 0? time : 1;
			timeSec = (int)time;
			break;
		}
		return timeSec;
	}

	public BigMapMoveInfo getMoveInfo () {
		return moveInfo;
	}

	/// <summary>
	/// Builds one UnitAnimatorSystem for "walk" and "idle" and appends it to animSys, even if some
	/// loads failed. Each call adds another system, and all of them are driven together.
	/// </summary>
	public bool loadAnimations(UnitModel unitModel, SpriteInfo spInfo, Transform spriteT) {
		string unitName = unitModel.Name;
		UnitAnimatorSystem animSystem = new UnitAnimatorSystem(spriteT);
		animSystem.setTransform(spriteT);
		animSystem.setSpeed(1f);

		string[] names = {"walk", "idle"};
		for(int j = 0; j < names.Length; j++)
		{
			try
			{
				// Animation records are looked up by the unit model's name plus "_walk" or
				// "_idle".
				AnimationModel anim = BaseModel<AnimationModel>.findByProperty("Name", unitName+"_"+names[j]);
				
				//If it should be added as a single animation then proceed:
				if (names[j] == "attack" || names[j] == "die")
				{
					animSystem.loadAnimation(anim.ExportName, names[j], Utils.Orientation.Or_N, spInfo, 8);
					animSystem.loadAnimation(anim.ExportName, names[j], Utils.Orientation.Or_NE, spInfo, 8);
					animSystem.loadAnimation(anim.ExportName, names[j], Utils.Orientation.Or_E, spInfo, 8);
					animSystem.loadAnimation(anim.ExportName, names[j], Utils.Orientation.Or_SE, spInfo, 8);
					animSystem.loadAnimation(anim.ExportName, names[j], Utils.Orientation.Or_S, spInfo, 8);
					continue;
				}
				
				//Skip death since no such animation exists in our Animation Pack:
				if (names[j] == "death") continue;
				
				//Prepare the specific exportname for this animation for the current level:
				string idleMove = anim.ExportName+"_n_lvl"+unitModel.Level;
				
				//Otherwise, we need to load the orientations separately (but only "walk" and "idle" are required)
				animSystem.loadAnimation(idleMove, names[j], Utils.Orientation.Or_N, spInfo, 8);
				
				//Prepare the specific exportname for this animation for the current level:
				idleMove = anim.ExportName+"_n_lvl"+unitModel.Level;
				// The N and NE orientations load the "_n_" export, E loads "_e_", and SE and S
				// both load "_s_", each suffixed with the unit level.
				animSystem.loadAnimation(idleMove, names[j], Utils.Orientation.Or_NE, spInfo, 8);
				
				//Prepare the specific exportname for this animation for the current level:
				idleMove = anim.ExportName+"_e_lvl"+unitModel.Level;
				bool success = animSystem.loadAnimation(idleMove, names[j], Utils.Orientation.Or_E, spInfo, 8);
				
				//Prepare the specific exportname for this animation for the current level:
				idleMove = anim.ExportName+"_s_lvl"+unitModel.Level;
				animSystem.loadAnimation(idleMove, names[j], Utils.Orientation.Or_SE, spInfo, 8);
				
				//Prepare the specific exportname for this animation for the current level:
				idleMove = anim.ExportName+"_s_lvl"+unitModel.Level;
				animSystem.loadAnimation(idleMove, names[j], Utils.Orientation.Or_S, spInfo, 8);
				
				// Only the first name, "walk", whose E export loaded, is started facing east right
				// away.
				if (j == 0 && success) {
					animSystem.setAnim(names[0], Utils.Orientation.Or_E, 0);
					animSystem.updateNow(); // update the animations without waiting for the real update(dt) cycle
				}
			}
			catch (UnityException e)
			{
				Debug.LogError(e);
			}
		}
		
		if (animSys == null)
			animSys = new List<AnimatorSystem>();
		this.animSys.Add(animSystem);
		return true;
	}
	
	private void applyRndStartAnimOffset() {
		for (int j=0; j<animSys.Count; j++) {
			animSys[j].rndStartStateTime(2f);
		}
	}


	public void applyBoost() {
	}

	/// <summary>
	/// Resetting secElapsed makes the time display refresh on the next update. Listeners are then
	/// told of the recall.
	/// </summary>
	public void onRecall() {
		secElapsed = 0f;
		if (OnBigMapMoveRecall != null)
			OnBigMapMoveRecall();
	}

	public void completeMovement() {
		secElapsed = 0f;
	}

	public float getBoundingRadius() { return boundingRad; }

	/// <summary>
	/// Sets the selection, updates camera follow, and redraws position via updateItem(0) before
	/// notifying listeners.
	/// </summary>
	public void setSelected(bool sel) {
		_selected = sel;
		setCameraFollow(sel);
		updateItem(0);
		if (OnMovableItemSelectedChanged != null)
			OnMovableItemSelectedChanged(_selected);

		new PVEMovableItemSelected(this);
	}
	
	public bool isSelected() { return _selected; }

	public bool waitAtDestNode() {
		return moveInfo.moveState == BigMapMoveInfo.MoveState.WaitAtDest;
	}
	
	/// <summary>
	/// The facing is computed from the origin and destination cells, so an item keeps one
	/// orientation for the whole route. Every entry in animSys must be a UnityAnimatorSystem, and
	/// the list must not be null.
	/// </summary>
	private void setAnimation(string animName) 
	{
		var originWorldSpacePos = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		var destWorldSpacePos = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Utils.Orientation or = Unit.getOrientation(originWorldSpacePos, destWorldSpacePos);
		for (int j=0; j<animSys.Count; j++) 
		{
			((UnitAnimatorSystem) animSys[j]).setAnim(animName, or, 0);
			((UnitAnimatorSystem) animSys[j]).updateNow(); // update the animations without waiting for the real update(dt) cycle
		}
		applyRndStartAnimOffset();
	}

	public void setCameraFollow(bool cameraFollow) {
		// On the big map scene, a follow request for a moving item first pans the camera toward
		// it. It then turns on follow and zoom through a timer 0.1 seconds later. Other requests,
		// including turning follow off, apply at once.
		if (Singleton<SceneManager>.Instance.isBigMapScene() && cameraFollow && !waitAtDestNode()) {
			_camera.transitionMoveToPosIn(getPos(), 0.1f);
			// time planer is used so it is then executed only if the Big Map has loaded correctly
			_invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.1f, new InvokeTimeFinish(enableCameraFollow), 0.1f).id;
		} else {
			_cameraFollow = cameraFollow;
		}
	}
	
	private void enableCameraFollow() {
		_cameraFollow = true;
		_camera.setZoomEnabled(true);
	}
	
	/// <summary>
	/// Cleans up the separately instantiated step line, finalizes the animators, and drops any
	/// pending camera-follow timer so it can't fire on a destroyed item.
	/// </summary>
	private void OnDestroy() {
		if (bigMapQuadStepsLine != null) {
			GameObject.Destroy(bigMapQuadStepsLine.gameObject);
		}
		
		if (animSys != null) {
			for (int i=0; i<animSys.Count; i++) {
				animSys[i].finalize();
			}
		}

		// remove any time planer that was supposed to be executed on this
		if (_invokeId > 0) {
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);	
		}
	}
	
	private void onBigMapMoveCompletedHandler(BigMapMoveInfo bigMapMoveInfo) {
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		string playerID = player.getPlayerInfo().getPlayerID();
		// Rewards apply only when the move's destination node id equals the main player's id. Army
		// moves return units, and resource moves add caravans.
		if (bigMapMoveInfo.nodeDestinationID != playerID) return;
		if (bigMapMoveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY) {
			var unitMoveInfo = (BigMapUnitMoveInfo) bigMapMoveInfo;
			updateUnitsForAttackFrom(unitMoveInfo);
		}
		if (bigMapMoveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE) {
			addCaravansFrom((BigMapResourceMoveInfo) bigMapMoveInfo);
		}
	}

	/// <summary>
	/// A loot caravan is added only if at least one of gold, food or gems is rewarded. It expires
	/// at now plus the cart model's lifetime. Each chest adds its own treasure caravan, whether or
	/// not there is other loot.
	/// </summary>
	private void addCaravansFrom(BigMapResourceMoveInfo resMoveInfo) {
		CaravanManager caravanM = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
		Dictionary<EResource, int> loot = new Dictionary<EResource, int>();
		if (resMoveInfo.hasGoldReward())
			loot.Add(EResource.GOLD, resMoveInfo.goldReward);
		if (resMoveInfo.hasFoodReward())
			loot.Add(EResource.FOOD, resMoveInfo.foodReward);
		if (resMoveInfo.hasGemsReward())
			loot.Add(EResource.GEMS, resMoveInfo.gemsReward);
		if (loot.Count > 0) {
			caravanM.addCaravan(resMoveInfo.cartModel, loot, resMoveInfo.moveID, SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + resMoveInfo.cartModel.getLifeTimeSec());
		}
		if (resMoveInfo.chestsModels != null) {
			for (int i = 0; i < resMoveInfo.chestsModels.Count; i++) {
				ChestModel chestM = resMoveInfo.chestsModels[i];
				caravanM.addCaravanTreasure(BaseModel<CartModel>.getByTID(chestM.chestTIDtoChestTIDCart(), 1), chestM.TID, chestM.Level);
			}
		}
	}
	
	/// <summary>
	/// Clears the units-sent flag and re-creates every unit that isn't dead. Units load immediately
	/// when the loading scene is active.
	/// </summary>
	private void updateUnitsForAttackFrom(BigMapUnitMoveInfo unitMoveInfo) { 
		AvaliableUnitsForAttackSys sys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();
		sys.setUnitsSentToAttack(false);
		
		bool loadImmediately =  Singleton<SceneManager>.Instance.isLoadingScene(); 
		IIterator iter = unitMoveInfo.unitInfoController.getUnitInfoIterator();
		while (iter.hasNext()) {
			UnitInfoController.UnitInfo unitInfo = (UnitInfoController.UnitInfo) iter.next();
			if (!unitInfo.dead) {
				sys.instantiateUnit(unitInfo.ID, unitInfo.unitTID, unitInfo.level, loadImmediately);	
			}
		}
	}

	/// <summary> Refresh the state of this movable item with new broadcasted state </summary>
	public void refreshState(BigMapMoveInfo newMoveInfo) {
		// Once ToBeDestroyed, server updates are ignored until the item is removed.
		if (moveInfo.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed) {
			// this item is no longer controlled by the server and will be destroyed once time is up
			return;
		}
		// unselect this when new move id is arrived
		if (_selected && moveInfo.moveID != newMoveInfo.moveID) {
			// The old selection belongs to the previous move id, so that id is deselected in the
			// controller.
			moveController.setMoveInfoSelected(newMoveInfo.moveID, false);
		}
		// Computed before the fields are overwritten, because it compares the old origin node with
		// the new one.
		bool isCalledBackNow = moveInfo.nodeOriginID != newMoveInfo.nodeOriginID;
		// all fields can be updated for every movable item
		moveInfo.playerID = newMoveInfo.playerID;
		moveInfo.name = newMoveInfo.name;
		moveInfo.moveID = newMoveInfo.moveID;
		moveInfo.moveTID = newMoveInfo.moveTID;
		moveInfo.actionOnComplete = newMoveInfo.actionOnComplete;
		moveInfo.actionOnStart = newMoveInfo.actionOnStart;
		moveInfo.nodeOriginID = newMoveInfo.nodeOriginID;
		moveInfo.nodeDestinationID = newMoveInfo.nodeDestinationID;
		moveInfo.origin = newMoveInfo.origin;
		moveInfo.dest = newMoveInfo.dest;
		moveInfo.moveState = newMoveInfo.moveState;
		moveInfo.completeTime = newMoveInfo.completeTime;
		moveInfo.durationMove = newMoveInfo.durationMove;
		moveInfo.elapsedMove = newMoveInfo.elapsedMove;
		moveInfo.boostsTimeStamps = newMoveInfo.boostsTimeStamps;
		moveInfo.comingBack = newMoveInfo.comingBack;
		moveInfo.applyBoostNextFrame = newMoveInfo.applyBoostNextFrame;
		moveInfo.boostTimes = newMoveInfo.boostTimes;
		moveInfo.posGroup = newMoveInfo.posGroup;

		// A changed origin node counts as a recall.
		if (isCalledBackNow) {
			onRecall();
		}
		updatedVisuals();
	}
	
	/// <summary> 
	/// Called when the unit ownership is changed from this regiment -> this is to update all the visual representation
	/// </summary>
	public void updatedVisuals() {
		// Recomputes the route endpoints the same way init does, so a changed origin or
		// destination moves startP and endPos.
		var originWorldSpacePos = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		var destWorldSpacePos = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 direction = (destWorldSpacePos - originWorldSpacePos).normalized;
		startP = originWorldSpacePos + direction * 0.6f;
		endPos = destWorldSpacePos - direction * 0.6f;
		if (moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT 
		    || moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE 
		    || moveInfo.moveTID==TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY) {
			// Waiting items show idle and all other states show walk, including NotStarted.
			string anim = moveInfo.moveState == BigMapMoveInfo.MoveState.WaitAtDest? "idle" : "walk";
			setAnimation(anim);
		}
		// Re-initializes the step line for the new route, and the zero countdown makes the time
		// display refresh next update.
		bigMapQuadStepsLine.init(this);
		secElapsed = 0;
	}
}
