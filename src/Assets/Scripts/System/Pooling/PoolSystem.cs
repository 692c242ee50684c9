/*
 * Holds the game's shared object pools as static state. It keeps named prefab pools for units,
 * projectiles, effects, audio, building pieces and GUI items, plain object pools for path stacks,
 * AI goals, animator and steering objects, and a string-keyed dictionary of further prefab pools.
 * Each init method builds its pool through createPrefabPool, and many also queue it with
 * LoadPoolsAsync. The string-keyed accessors need initPrefabPool to have run for that name first.
 * clear empties the pools it checks and then the dictionary, so string-keyed pools must be set up
 * again after a clear.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PoolSystem
{
	/// <summary>
	/// These fields are filled only by their init methods; until then they are null, and code that
	/// reads them early gets null.
	/// </summary>
	public static PrefabPool arrowProjectile;
	public static PrefabPool unitPrefabPool;
	public static PrefabPool floatingElementPrefabPool;
	public static PrefabPool imageFloatingElementPrefabPool;
	public static PrefabPool criticalDamageFloatingNumberPrefabPool;
	public static PrefabPool movableItemLinePrefabPool;
	private static PrefabPool animSysPrefabPool;
	public static PrefabPool audioSourcePrefabPool;
	public static PrefabPool buildingCellPrefabPool;
	public static PrefabPool buildingConstructionPolesPrefabPool;
	public static PrefabPool guiInventoryActiveItemPrefabPool;
	public static PrefabPool guiInventoryItemPrefabPool;
	public static PrefabPool guiRouletteInventoryItemPrefabPool;
	public static PrefabPool guiMessagesPrefabPool;
	public static PrefabPool guiChatMessagesPrefabPool;
	public static PrefabPool guiGUIShopBuildingPrefabPool;
	public static PrefabPool guiGUIShopResourcePrefabPool;
	public static PrefabPool guiGUIShopBillingPrefabPool;
	public static PrefabPool guiGUIShopShieldPrefabPool;

	/// <summary>
	/// Built when the class is first used; each pool gets one of the nested factories, which
	/// creates new instances when the pool needs them.
	/// </summary>
	public static Pool<Stack<PathEdge>> stacksPool = new Pool<Stack<PathEdge>>(new StackFactory(), 100, 100);

	public static Pool<GoalFollowPathCheckingToAttack> GFPathCheckAttackPool = new Pool<GoalFollowPathCheckingToAttack>(new GFPathCheckingToAttackFactory(), 200, 200);
	public static Pool<GoalAttackTarget> GAttackTargetPool = new Pool<GoalAttackTarget>(new GoalAttackTargetFactory(), 200, 200);
	public static Pool<GoalMoveCloseToTarget> GMoveCloseToTargetPool = new Pool<GoalMoveCloseToTarget>(new GoalMoveCloseToTargetPoolFactory(), 200, 200);
	public static Pool<GoalWait> GoalWaitPool = new Pool<GoalWait>(new GoalWaitPoolFactory(), 300, 300);
	public static Pool<UnitAnimatorSystem> unitAnimSysPool = new Pool<UnitAnimatorSystem>(new UnitAnimatorSystemFactory(), 300, 300);
	public static Pool<SteeringBehavior2> steeringBehPool = new Pool<SteeringBehavior2>(new SteeringBehaviorFactory(), 300, 300);

	/// <summary>
	/// Holds the pools added through initPrefabPool; an existing key is never replaced, and clear
	/// empties the whole map.
	/// </summary>
	private static System.Collections.Generic.IDictionary<string, PrefabPool> prefabPools = new System.Collections.Generic.Dictionary<string,PrefabPool>();


	/// <summary>
	/// Factory for a pool of Unity Objects; each call creates a new empty GameObject named
	/// PoolGameObject in the active scene.
	/// </summary>
	public class GameObjectFactory : Pool<Object>.PoolObjectFactory<Object>{
    	public Object createObject()
    	{
			return new GameObject("PoolGameObject");
		}
  	}

  	/// <summary>
  	/// This factory and the ones below keep no state; each createObject call returns a fresh
  	/// instance.
  	/// </summary>
  	private class StackFactory : Pool<Stack<PathEdge>>.PoolObjectFactory<Stack<PathEdge>>{
    	public Stack<PathEdge> createObject()	{
			return new Stack<PathEdge>();
	    }
  	}

  	private class GFPathCheckingToAttackFactory : Pool<GoalFollowPathCheckingToAttack>.PoolObjectFactory<GoalFollowPathCheckingToAttack>{
    	public GoalFollowPathCheckingToAttack createObject()	{
			return new GoalFollowPathCheckingToAttack();
	    }
  	}

  	private class GoalAttackTargetFactory : Pool<GoalAttackTarget>.PoolObjectFactory<GoalAttackTarget>{
    	public GoalAttackTarget createObject()	{
			return new GoalAttackTarget();
	    }
  	}

  	private class UnitAnimatorSystemFactory : Pool<UnitAnimatorSystem>.PoolObjectFactory<UnitAnimatorSystem>{
    	public UnitAnimatorSystem createObject()	{
			return new UnitAnimatorSystem(null);
	    }
  	}

  	private class SteeringBehaviorFactory : Pool<SteeringBehavior2>.PoolObjectFactory<SteeringBehavior2>{
    	public SteeringBehavior2 createObject()	{
			return new SteeringBehavior2(null);
	    }
  	}

  	private class GoalMoveCloseToTargetPoolFactory : Pool<GoalMoveCloseToTarget>.PoolObjectFactory<GoalMoveCloseToTarget>{
    	public GoalMoveCloseToTarget createObject()	{
			return new GoalMoveCloseToTarget();
	    }
  	}

  	private class GoalWaitPoolFactory : Pool<GoalWait>.PoolObjectFactory<GoalWait>{
    	public GoalWait createObject()	{
			return new GoalWait();
	    }
  	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for a name never passed to
	/// initPrefabPool, and for every name once clear has emptied the dictionary.
	/// </summary>
	public static PrefabPool getPool(string poolRefName)
	{
		return prefabPools[poolRefName];
	}

	/// <summary>
	/// Returns the object to the pool registered under poolRefName; the same missing-key rule as
	/// getPool applies.
	/// </summary>
	public static void free(string poolRefName, GameObject gameObj)
	{
		prefabPools[poolRefName].free(gameObj);
	}

	/// <summary>
	/// Forwards to the named pool, so callers can check hasAvaliableObjects before taking an
	/// object.
	/// </summary>
	public static GameObject newObject(string poolRefName)
	{
		return prefabPools[poolRefName].newObject();
	}

	public static bool hasAvaliableObjects(string poolRefName)
	{
		return prefabPools[poolRefName].hasAvaliableObjects();
	}

	/// <summary>
	/// Replaces the field on every call; the new pool is also queued with LoadPoolsAsync, and the
	/// two numbers given there are passed through unchanged.
	/// </summary>
	public static void initArrowProjectilePool(GameObject refPrefab, Transform container){
		arrowProjectile = createPrefabPool(refPrefab, 50, 0, container);
		Singleton<LoadPoolsAsync>.Instance.addPool(arrowProjectile , 20 , 0);
	} 

	/// <summary>
	/// The two sizes go straight to createPrefabPool; (prefab, parent, 30, 10) gives maxSize 30 and
	/// 10 start objects. This pool is not queued with LoadPoolsAsync.
	/// </summary>
	public static void initUnitPrefabPool(GameObject refPrefab, Transform container, int maxSize, int numStartsObjects){
		unitPrefabPool = createPrefabPool(refPrefab, maxSize, numStartsObjects, container);
	}

	/// <summary>
	/// numStartObjs comes before maxObjs here, but createPrefabPool takes the maximum first, so
	/// (name, p, c, 5, 40) builds maxSize 40 with 5 start objects. If the name is already present
	/// the call is ignored, and the first pool and its prefab are kept.
	/// </summary>
	public static void initPrefabPool(string poolRefName, GameObject refPrefab, Transform container, int numStartObjs, int maxObjs)
	{
		if (!prefabPools.ContainsKey(poolRefName)){
			PrefabPool newPool = createPrefabPool(refPrefab, maxObjs, numStartObjs, container);
			prefabPools.Add(poolRefName, newPool);
		}
	}

	public static void initFloatingElementPrefabPool(GameObject refPrefab, Transform container){
		floatingElementPrefabPool = createPrefabPool(refPrefab, 5, 0, container);
		Singleton<LoadPoolsAsync>.Instance.addPool(floatingElementPrefabPool , 5 , 2);
	}

	public static void initImageFloatingElementPrefabPool(GameObject refPrefab, Transform container){
		imageFloatingElementPrefabPool = createPrefabPool(refPrefab, 5, 0, container);
		Singleton<LoadPoolsAsync>.Instance.addPool(imageFloatingElementPrefabPool , 5 , 2);
	}

	public static void initCriticalDamageFloatingNumberPrefabPool(GameObject refPrefab, Transform container){
		// Unlike the floating-element pools above, this one is not queued with LoadPoolsAsync.
		criticalDamageFloatingNumberPrefabPool = createPrefabPool(refPrefab, 10, 0, container);
	}

	public static void initMovableItemLinesPrefabPool(GameObject refPrefab, Transform container){
		movableItemLinePrefabPool = createPrefabPool(refPrefab, 20, 0, container);
		Singleton<LoadPoolsAsync>.Instance.addPool(movableItemLinePrefabPool , 5 , 1);
	} 

	public static void initAnimSysPool(GameObject refPrefab, Transform container){
		animSysPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
		Singleton<LoadPoolsAsync>.Instance.addPool(animSysPrefabPool , 5 , 0);
	} 


	public static void initAudioSourcePrefabPool(GameObject refPrefab, Transform container){
		audioSourcePrefabPool = createPrefabPool(refPrefab, 80, 0, container);
		Singleton<LoadPoolsAsync>.Instance.addPool(audioSourcePrefabPool , 40 , 5);
	}

	public static void initBuildingCellPrefabPool(GameObject refPrefab, Transform container){
		buildingCellPrefabPool = createPrefabPool(refPrefab, 25, 0, container);
		Singleton<LoadPoolsAsync>.Instance.addPool(buildingCellPrefabPool , 16 , 1);
	} 

	public static void initBuildingConstructionPolesPrefabPool(GameObject refPrefab, Transform container){
		buildingConstructionPolesPrefabPool = createPrefabPool(refPrefab, 16, 0, container);
		Singleton<LoadPoolsAsync>.Instance.addPool(buildingConstructionPolesPrefabPool , 8 , 1);
	} 

	/// <summary>
	/// The GUI init methods create their pool only while the field is null, so later calls keep the
	/// first prefab and container. clear does not set these fields back to null, so after clear the
	/// same pool object is kept and used again.
	/// </summary>
	public static void initGUIInventoryActiveItemPrefabPool(GameObject refPrefab, Transform container){
		if (guiInventoryActiveItemPrefabPool == null) {
			guiInventoryActiveItemPrefabPool = createPrefabPool (refPrefab, 200, 50, container);
		}
	}

	public static void initGUIInventoryItemPrefabPool(GameObject refPrefab, Transform container){
		if (guiInventoryItemPrefabPool == null) {
			guiInventoryItemPrefabPool = createPrefabPool (refPrefab, 200, 50, container);
		}
	}

	public static void initGUIRouletteInventoryItemPrefabPool(GameObject refPrefab, Transform container){
		if (guiRouletteInventoryItemPrefabPool == null) {
			guiRouletteInventoryItemPrefabPool = createPrefabPool (refPrefab, 200, 50, container);
		}
	}

	public static void initGUIMessagesPrefabPool(GameObject refPrefab, Transform container){
		if(guiMessagesPrefabPool == null){
			guiMessagesPrefabPool = 
				createPrefabPool(refPrefab, 20, 0 , container);
		}
	}

	public static void initGUIChatMessagesPrefabPool(GameObject refPrefab, Transform container){
		if(guiChatMessagesPrefabPool == null){
			guiChatMessagesPrefabPool = 
				createPrefabPool(refPrefab, 200, 0 , container);
		}
	}

	/// <summary>
	/// The shop pools are created and queued with LoadPoolsAsync inside the null check, so calling
	/// the method again queues nothing new.
	/// </summary>
	public static void initGUIShopBuildingPrefabPool(GameObject refPrefab, Transform container){
		if(guiGUIShopBuildingPrefabPool == null){
			guiGUIShopBuildingPrefabPool = 
				createPrefabPool(refPrefab, 20, 0 , container);
			Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopBuildingPrefabPool , 10 , 4);
		}
	}

	public static void initGUIShopResourcePrefabPool(GameObject refPrefab, Transform container){
		if(guiGUIShopResourcePrefabPool == null){
			guiGUIShopResourcePrefabPool = 
				createPrefabPool(refPrefab, 20, 0 , container);
			Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopResourcePrefabPool , 10 , 4);
		}
	}

	public static void initGUIShopBillingPrefabPool(GameObject refPrefab, Transform container){
		if(guiGUIShopBillingPrefabPool == null){
			guiGUIShopBillingPrefabPool = 
				createPrefabPool(refPrefab, 20, 0 , container);
			Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopBillingPrefabPool , 10 , 4);
		}
	}

	public static void initGUIShopShieldPrefabPool(GameObject refPrefab, Transform container){
		if(guiGUIShopShieldPrefabPool == null){
			guiGUIShopShieldPrefabPool = 
				createPrefabPool(refPrefab, 10, 0 , container);
			Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopShieldPrefabPool , 5 , 4);
		}
	}

 

	/// <summary>
	/// Every prefab pool in this class is built here; the parameter order is refPrefab, maxSize,
	/// numStartObjects, container.
	/// </summary>
	private static PrefabPool createPrefabPool(GameObject refPrefab, int maxSize,
			int numStartObjects, Transform container) {
		return new PrefabPool(refPrefab, maxSize, numStartObjects, container);
  	}

	/// <summary>
	/// Calls clear on each non-null field pool checked below, then on every dictionary pool, and
	/// then empties the dictionary; the fields keep their references.
	/// </summary>
	public static void clear()
	{
		if (arrowProjectile != null)
		{
			arrowProjectile.clear();
		}
		if (unitPrefabPool != null)
		{
			unitPrefabPool.clear();
		}
		if (floatingElementPrefabPool != null)
		{
			floatingElementPrefabPool.clear();
		}
		if (imageFloatingElementPrefabPool != null)
		{
			imageFloatingElementPrefabPool.clear();
		}
		if (criticalDamageFloatingNumberPrefabPool != null)
		{
			criticalDamageFloatingNumberPrefabPool.clear();
		}
		if (movableItemLinePrefabPool != null)
		{
			movableItemLinePrefabPool.clear();
		}
		if (animSysPrefabPool != null)
		{
			animSysPrefabPool.clear();
		}
		if (audioSourcePrefabPool != null)
		{
			audioSourcePrefabPool.clear();
		}
		if (guiInventoryActiveItemPrefabPool != null)
		{
			guiInventoryActiveItemPrefabPool.clear();
		}
		if (guiInventoryItemPrefabPool != null)
		{
			guiInventoryItemPrefabPool.clear();
		}
		if (guiRouletteInventoryItemPrefabPool != null)
		{
			guiRouletteInventoryItemPrefabPool.clear();
		}
		if (guiMessagesPrefabPool != null)
		{
			guiMessagesPrefabPool.clear();
		}
		if (guiGUIShopBuildingPrefabPool != null)
		{
			guiGUIShopBuildingPrefabPool.clear();
		}
		if (guiGUIShopResourcePrefabPool != null)
		{
			guiGUIShopResourcePrefabPool.clear();
		}
		if (guiGUIShopBillingPrefabPool != null)
		{
			guiGUIShopBillingPrefabPool.clear();
		}
		if (guiGUIShopShieldPrefabPool != null)
		{
			guiGUIShopShieldPrefabPool.clear();
		}
		if (guiChatMessagesPrefabPool != null)
		{
			guiChatMessagesPrefabPool.clear();
		}
		// After Clear the names are free again, so initPrefabPool can register them anew with new
		// prefabs.
		if (prefabPools != null)
		{
			foreach (PrefabPool prefabPool in prefabPools.Values)
			{
				prefabPool.clear();
			}
			prefabPools.Clear();
		}
	}
}
