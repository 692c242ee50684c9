/*
 * Keeps an integer stock between zero and a capacity: add clamps it at the capacity, take clamps
 * it at zero, and canAdd and canTake let callers check beforehand. setAmount and setMaxCapacity
 * apply no bounds.
 */
using System;
using UnityEngine;

[Serializable]
public class Collector {
	private int _currentAmount;
	private int _maxCapacity;
	
	public Collector(int maxCapacity) {
		_maxCapacity = maxCapacity;
		_currentAmount = 0;
	}

	public int getAmount() {
		return _currentAmount;		
	}
	
	public void setAmount(int newAmount) {
		_currentAmount = newAmount;
	}

	public void clear() {
		this._currentAmount = 0;
	}
	
	public int getMaxCapacity() {
		return _maxCapacity;		
	}

	public void setMaxCapacity(int newMaxCapacity) {
		_maxCapacity = newMaxCapacity;
	}
	
	public bool isFull() {
		return _currentAmount == _maxCapacity;
	}
	
	public bool canTake(int amount) {
		return (_currentAmount - amount) >= 0;
	}

	public bool canAdd(int amount) {
		return (_currentAmount + amount) <= getMaxCapacity();
	}
	
	public void take(int amount) {
		_currentAmount -=amount;
		// Overdrawing clamps rather than failing; with 3 held, take(5) gives -2, which becomes 0.
		if (_currentAmount <= 0) {
			_currentAmount = 0;
		}
	}

	/** All the amount are taken and sets to 0. It returns the previous amount. */
	public int takeAll() {
		int takenAmount = Mathf.FloorToInt(_currentAmount);
		_currentAmount -= takenAmount;
		return takenAmount;
	}
	
	public void add(int amount) {
		_currentAmount +=amount;
		// The excess is dropped. With capacity 10 and 8 held, add(5) gives 13, which is cut to 10.
		if (_currentAmount >= _maxCapacity) {
			_currentAmount = _maxCapacity;
		}
	}		
}
