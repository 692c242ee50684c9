/*
 * Holds one building's listeners for selection, can-build, left-in-a-right-position, upgrade start
 * and finish, removal start and finish, and load finish, and calls them when the matching notify
 * method runs. The first three lists hold priority/delegate pairs that addByPriority keeps in
 * ascending priority order, so lower numbers are called first. The other lists are plain lists
 * called in the order the listeners were added. Each notify method copies its list to an array
 * first, so a listener can add or remove listeners, itself included, while it is being called
 * without disturbing that round.
 */
using System;
using System.Collections.Generic;

public class BuildingControllerListeners
{
	public delegate bool SelectedListener(bool selected);
	public delegate bool CanBuildListener(bool canBuild);
	public delegate void BuildingLeftInARightPositionListener();
	public delegate void StartUpgradeListener();
	public delegate void FinishUpgradeListener(bool ok);
	public delegate void StartRemoveListener();
	public delegate void FinishRemoveListener();
	public delegate void FinishLoadListener(bool ok);

	/// <summary>
	/// Compares entries by priority only; because it is static, one instance serves every listener
	/// set.
	/// </summary>
	private static readonly SelectedEventComparer _comparer = new SelectedEventComparer();

	/// <summary>
	/// addByPriority keeps this list sorted by priority, and removal goes through removeByPriority.
	/// </summary>
	private List<KeyValuePair<int, Delegate>> _selectedListeners = new List<KeyValuePair<int, Delegate>>();
	private List<KeyValuePair<int, Delegate>> _canBuildListeners = new List<KeyValuePair<int, Delegate>>();
	private List<KeyValuePair<int, Delegate>> _rightPositionListeners = new List<KeyValuePair<int, Delegate>>();
	private List<StartUpgradeListener> _startUpgradeListeners = new List<StartUpgradeListener>();
	private List<FinishUpgradeListener> _finishUpgradeListeners = new List<FinishUpgradeListener>();
	private List<StartRemoveListener> _startRemoveListeners = new List<StartRemoveListener>();
	private List<FinishRemoveListener> _finishRemoveListeners = new List<FinishRemoveListener>();
	private List<FinishLoadListener> _finishLoadListeners = new List<FinishLoadListener>();

	#region add / remove
	/// <summary>
	/// Priority defaults to 0, which places the listener before entries registered at CAN_BUILD or
	/// SELECTED.
	/// </summary>
	public void addSelectedListener(SelectedListener listener, int priority = 0)
	{
		addByPriority(_selectedListeners, listener, priority);
	}

	public void removeSelectedListener(SelectedListener listener)
	{
		removeByPriority(_selectedListeners, listener);
	}

	public void addCanBuildListener(CanBuildListener listener, int priority = 0)
	{
		addByPriority(_canBuildListeners, listener, priority);
	}

	public void removeCanBuildListener(CanBuildListener listener)
	{
		removeByPriority(_canBuildListeners, listener);
	}

	public void addBuildingLeftInARightPositionListener(BuildingLeftInARightPositionListener listener, int priority = 0)
	{
		addByPriority(_rightPositionListeners, listener, priority);
	}

	public void removeBuildingLeftInARightPositionListener(BuildingLeftInARightPositionListener listener)
	{
		removeByPriority(_rightPositionListeners, listener);
	}

	public void addStartUpgradeListener(StartUpgradeListener listener)
	{
		_startUpgradeListeners.Add(listener);
	}

	public void removeStartUpgradeListener(StartUpgradeListener listener)
	{
		// List.Remove drops only the first equal delegate, so a listener added twice must be
		// removed twice.
		_startUpgradeListeners.Remove(listener);
	}

	public void addFinishUpgradeListener(FinishUpgradeListener listener)
	{
		_finishUpgradeListeners.Add(listener);
	}

	public void removeFinishUpgradeListener(FinishUpgradeListener listener)
	{
		_finishUpgradeListeners.Remove(listener);
	}

	public void addStartRemoveListener(StartRemoveListener listener)
	{
		_startRemoveListeners.Add(listener);
	}

	public void removeStartRemoveListener(StartRemoveListener listener)
	{
		_startRemoveListeners.Remove(listener);
	}

	public void addFinishRemoveListener(FinishRemoveListener listener)
	{
		_finishRemoveListeners.Add(listener);
	}

	public void removeFinishRemoveListener(FinishRemoveListener listener)
	{
		_finishRemoveListeners.Remove(listener);
	}

	public void addFinishLoadListener(FinishLoadListener listener)
	{
		_finishLoadListeners.Add(listener);
	}
	#endregion

	#region notify
	// a listener answering false took the tap for itself (a collector giving its resources): the selection stops
	public bool notifySelected(bool selected)
	{
		KeyValuePair<int, Delegate>[] listeners = _selectedListeners.ToArray();
		for (int i = 0; i < listeners.Length; i++)
		{
			// On deselection the answers are ignored and every listener runs. On selection,
			// listeners after the first one that answers false are not called.
			bool goOn = ((SelectedListener)listeners[i].Value)(selected);
			if (selected && !goOn)
			{
				return false;
			}
		}
		return true;
	}

	public bool notifyCanBuild(bool canBuild)
	{
		bool ret = true;
		KeyValuePair<int, Delegate>[] listeners = _canBuildListeners.ToArray();
		for (int i = 0; i < listeners.Length; i++)
		{
			// The &= operator still calls every listener after one returns false. The result is
			// true only if all of them returned true, and an empty list gives true.
			ret &= ((CanBuildListener)listeners[i].Value)(canBuild);
		}
		return ret;
	}

	public void notifyBuildingLeftInARightPosition()
	{
		KeyValuePair<int, Delegate>[] listeners = _rightPositionListeners.ToArray();
		for (int i = 0; i < listeners.Length; i++)
		{
			((BuildingLeftInARightPositionListener)listeners[i].Value)();
		}
	}

	public void notifyStartUpgrade()
	{
		StartUpgradeListener[] listeners = _startUpgradeListeners.ToArray();
		for (int i = 0; i < listeners.Length; i++)
		{
			listeners[i]();
		}
	}

	public void notifyFinishUpgrade(bool ok)
	{
		FinishUpgradeListener[] listeners = _finishUpgradeListeners.ToArray();
		for (int i = 0; i < listeners.Length; i++)
		{
			listeners[i](ok);
		}
	}

	public void notifyStartRemove()
	{
		StartRemoveListener[] listeners = _startRemoveListeners.ToArray();
		for (int i = 0; i < listeners.Length; i++)
		{
			listeners[i]();
		}
	}

	public void notifyFinishRemove()
	{
		FinishRemoveListener[] listeners = _finishRemoveListeners.ToArray();
		for (int i = 0; i < listeners.Length; i++)
		{
			listeners[i]();
		}
	}

	public void notifyFinishLoad(bool ok)
	{
		FinishLoadListener[] listeners = _finishLoadListeners.ToArray();
		for (int i = 0; i < listeners.Length; i++)
		{
			listeners[i](ok);
		}
	}
	#endregion

	/// <summary>
	/// Inserts the entry before the first entry with a strictly greater priority, so entries with
	/// equal priority keep their adding order. With priorities [0, 0, 3], adding 2 inserts at index
	/// 2 and gives [0, 0, 2, 3]; adding another 0 also inserts at index 2. On an empty list the
	/// entry goes in at index 0.
	/// </summary>
	private void addByPriority(List<KeyValuePair<int, Delegate>> listeners, Delegate listener, int priority)
	{
		KeyValuePair<int, Delegate> entry = new KeyValuePair<int, Delegate>(priority, listener);
		int indx = listeners.Count;
		for (int i = 0; i < listeners.Count; i++)
		{
			if (_comparer.Compare(listeners[i], entry) > 0)
			{
				indx = i;
				break;
			}
		}
		listeners.Insert(indx, entry);
	}

	/// <summary>
	/// Removes only the first entry whose delegate equals the given one, meaning the same method
	/// and target for method delegates. An unknown listener leaves the list unchanged.
	/// </summary>
	private void removeByPriority(List<KeyValuePair<int, Delegate>> listeners, Delegate listener)
	{
		for (int i = 0; i < listeners.Count; i++)
		{
			if (listeners[i].Value.Equals(listener))
			{
				listeners.RemoveAt(i);
				return;
			}
		}
	}
}
