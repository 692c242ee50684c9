/*
 * Keeps a current and a maximum amount for each EResource value and tells per-resource listeners
 * whenever either changes. The constructor gives every resource a zero current value, a zero cap
 * and an empty listener list, then raises the caps of GEMS, EXPERIENCE and BUILDER to
 * int.MaxValue. The setters and modifiers clamp against the cap and call updateListenerFor, so
 * each subscriber receives the pair (current, max). While the scene manager reports a village,
 * they also pass the new total to the building manager to spread across storages. Experience
 * changes compare the level derived from total XP with the player's level and can trigger a
 * level-up and an effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourceManager
{

	/// <summary>
	/// Callback signature that receives the resource's current value first and its cap second, as
	/// passed by updateListenerFor.
	/// </summary>
	public delegate void ResourceListener(int currentValue, int maxValue);

	// Since gems are the first resource variable it does not overflow
	// if it does all the FOR STATEMENTS NEED TO BE CHANGED
	public EResource 						resorceOrder; 

	/// <summary>
	/// Caps per resource; the getters and modifiers index these dictionaries directly, so every
	/// resource they are called with must have a key.
	/// </summary>
	public Dictionary<EResource, int> 		_maxVal;
	public Dictionary<EResource, int>		_currentVal;

	/// <summary>
	/// One listener list per resource, created up front so addListener, removeListener and
	/// updateListenerFor can index without a key check.
	/// </summary>
	private Dictionary<EResource, List<ResourceListener>> _listeners;

	public ResourceManager()
	{
		const int SIZE				= 7; // shud be good in size enough as it does not resize untile pass the size
		_maxVal 					= new Dictionary<EResource, int>(SIZE);
		_currentVal					= new Dictionary<EResource, int>(SIZE);
		_listeners					= new Dictionary<EResource, List<ResourceListener>>();

		// Steps the underlying enum number by one from GEMS until it equals SIZE, so every number
		// in that range gets an entry and SIZE itself does not.
		for(EResource _iter			= EResource.GEMS; _iter != EResource.SIZE; ++_iter)
		{

			_maxVal.Add(_iter, 	0);
			_currentVal.Add(_iter, 0);

			List<ResourceListener>	temp	= new List<ResourceListener>();
			_listeners.Add(_iter, temp);
		}

		// Clamping against int.MaxValue never lowers a value, so these three resources are in
		// effect uncapped.
		_maxVal[EResource.GEMS]		= int.MaxValue;
		_maxVal[EResource.EXPERIENCE]	= int.MaxValue;
		_maxVal[EResource.BUILDER]	= int.MaxValue;
	}

	public bool isFull(EResource resource)
	{
		// A resource with no entry reports not full instead of throwing.
		if (!_currentVal.ContainsKey(resource)) return false;
		return _currentVal[resource] == _maxVal[resource];
	}

	public Dictionary<EResource, int> getAllCurrentValues()
	{
		return _currentVal;
	}

	public void setAllCurrentValues(Dictionary<EResource, int> vals)
	{
		_currentVal								= vals;
	}

	public int getCurrentValue(EResource resource)
	{
		return _currentVal[resource];
	}

	public void setCurrentValue(EResource res, int value)
	{
		// Only the upper bound is enforced here; a negative value is stored as given, while
		// modifyCurrentValue floors at zero.
		if (value > _maxVal[res])
		{
			value							= _maxVal[res];
		}
		_currentVal[res]						= value;
		updateListenerFor(res);
	}

	/// <summary>
	/// Adds value (negative to spend) and returns the part that did not fit under the cap. Example:
	/// current 900, cap 1000, value 250 gives 1150, so 150 is returned and current becomes 1000;
	/// spending below zero is floored at 0 and returns 0.
	/// </summary>
	public int modifyCurrentValue(EResource res, int value, BattleMapGameEntity gameObject = null)
	{
		int  excessValue						= 0;
		_currentVal[res]				+= value;
		if(_currentVal[res] > _maxVal[res]) {
			excessValue					 = _currentVal[res] - _maxVal[res];
			_currentVal[res]					= _maxVal[res];
		}
		if (_currentVal[res] < 0)
		{
			_currentVal[res]					= 0;
		}

		// Storage buildings are only updated while the current scene is in village mode, so
		// changes during other modes leave them untouched.
		if (Singleton<SceneManager>.Instance.isVillage())
		{
			distributeResourcesAmountStorages(res);
		}

		if (res == EResource.EXPERIENCE)
		{
			int		currentPlayerLevel					= Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
			int		playerLevel;
			int		remainingXP;
			// The accumulated XP total is converted to a level; if it is above the player's stored
			// level, levelUp is called once for this call, even if the derived level is several
			// levels ahead.
			PowerLevelExperienceModel.getLevelAndRemainingXP(_currentVal[res], out playerLevel, out remainingXP);
			if (currentPlayerLevel < playerLevel)
			{
				Singleton<DataPersistent>.Instance.getMainPlayer().levelUp();
			}
			// The effect is skipped while a scene is loading or outside the village; wall entities
			// get no effect, and a call without an entity plays it at the origin.
			if (!Singleton<SceneManager>.Instance.isLoadingScene() && Singleton<SceneManager>.Instance.isVillage())
			{
				if (gameObject != null)
				{
					if (gameObject.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
					{
						Vector2		pos		= gameObject.getCenter();
						Singleton<BattleMap>.Instance.addEffectAndPlay("EXP Gain", 0, pos.x, pos.y);
					}
				}
				else
				{
					Singleton<BattleMap>.Instance.addEffectAndPlay("EXP Gain", 0, 0, 0);
				}
			}
		}
		// Listeners are notified last, so they see the clamped value.
		updateListenerFor(res);
		return excessValue;
	}

	public int getMaxValue(EResource resource)
	{
		return _maxVal[resource];
	}

	public Dictionary<EResource, int> getAllMaxValues()
	{
		return _maxVal;
	}

	public void setAllMaxValues(Dictionary<EResource, int> vals)
	{
		_maxVal									= vals;
	}

	public void setMaxValue(EResource res, int value)
	{
		_maxVal[res]					= value;
		updateListenerFor(res);
	}

	/// <summary>
	/// Shifts the cap by value without lowering the current amount to the new cap; storages are
	/// redistributed in the village before listeners are told.
	/// </summary>
	public void modifyMaxValue(EResource res, int value)
	{
		_maxVal[res]					+= value;
		if (Singleton<SceneManager>.Instance.isVillage())
		{
			distributeResourcesAmountStorages(res);
		}
		updateListenerFor(res);
	}

	/// <summary>
	/// The resource argument is not used; only the amount decides the gem price.
	/// </summary>
	public int gemsForResource(EResource resource, int amount)
	{
		return GlobalsModel.getGemsForResource(amount);
	}

	public int gemsForTime(float time)
	{
		return GlobalsModel.getGemsForTime(time);
	}


	/// <summary>
	/// A listener already in the list is ignored, so subscribing twice still yields one call per
	/// update.
	/// </summary>
	public void addListener(EResource resource, ResourceListener listener)
	{
		if (!_listeners[resource].Contains(listener))
		{
			_listeners[resource]			.Add(listener);
		}
	}

	/// <summary>
	/// Both dictionaries must hold the key, since the current value and cap are read for every
	/// listener call.
	/// </summary>
	public void updateListenerFor(EResource resource)
	{
		foreach(ResourceListener _iteri in _listeners[resource])
		{
			_iteri(_currentVal[resource], _maxVal[resource]);
		}
	}

	public void updateAllListeners()
	{
		for (EResource _iteri			= EResource.GEMS; _iteri != EResource.SIZE; ++_iteri)
		{
			updateListenerFor(_iteri);
		}
	}

	public void removeListener(EResource resource, ResourceListener listener)
	{
		if (_listeners[resource].Contains(listener))
		{
			_listeners[resource]			.Remove(listener);
		}
	}

	// Functions
	public static string EresourceToString(EResource res)
	{
		// Only gems, gold and food have names; any other resource yields String.Empty.
		switch (res)
		{
		case EResource.GEMS: return "gems";
		case EResource.GOLD: return "gold";
		case EResource.FOOD: return "food";

		default: break;
		}
		return String.Empty;
	}

	/// <summary>
	/// Maps four resources to their TIDs and every other value to TID_NONE.
	/// </summary>
	public static TID EResourceToTID(EResource res)
	{
		switch (res)
		{
		case EResource.GEMS: return TID.TID_GEMS;
		case EResource.GOLD: return TID.TID_GOLD;
		case EResource.FOOD: return TID.TID_FOOD;
		case EResource.MANA: return TID.TID_MANA;
		}
		return TID.TID_NONE;
	}

	/// <summary>
	/// Hands the full current amount to the building manager, which splits it among the storages.
	/// </summary>
	public void distributeResourcesAmountStorages(EResource resource)
	{
		Singleton<BuildingManager>.Instance
			.distributeResourcesAmoungStorages(resource, _currentVal[resource]);
	}

	/// <summary>
	/// Empties each list but keeps the keys, so later addListener calls still find their list.
	/// </summary>
	private void resetListeners()
	{
		for (EResource _iteri			= EResource.GEMS; _iteri != EResource.SIZE; ++_iteri)
		{
			_listeners[_iteri]			.Clear();
		}
	}

	/// <summary>
	/// Zeroes every cap but leaves current values alone, then restores the three uncapped resources
	/// as the constructor does.
	/// </summary>
	public void resetMaxResourcesOnly()
	{
		for (EResource _iteri			= EResource.GEMS; _iteri != EResource.SIZE; ++_iteri)
		{
			_maxVal[_iteri]				= 0;
		}

		_maxVal[EResource.GEMS]			= int.MaxValue;
		_maxVal[EResource.BUILDER]		= int.MaxValue;
		_maxVal[EResource.EXPERIENCE]		= int.MaxValue;
	}

	/// <summary>
	/// Removes all keys, so later calls that read a resource through the indexers throw
	/// KeyNotFoundException until the dictionaries are refilled.
	/// </summary>
	public void dispose()
	{
		_maxVal							.Clear();
		_currentVal						.Clear();
		_listeners						.Clear();
	}
}
