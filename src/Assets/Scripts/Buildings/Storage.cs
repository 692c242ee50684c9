/*
 * Holds a capacity and a maximum. The constructor sets only the maximum, so capacity starts at
 * zero, and neither setter checks bounds.
 */
using UnityEngine;

public class Storage {
	private int _capacity;
	private int _maxCapacity;

	public Storage(int maxCapacity) {
		_maxCapacity = maxCapacity;
	}
	
	public int getCapacity() {
		return _capacity;		
	}

	public void setCapacity(int newCapacity) {
		_capacity = newCapacity;
	}

	public int getMaxCapacity() {
		return _maxCapacity;		
	}

	public void setMaxCapacity(int newCapacity) {
		_maxCapacity = newCapacity;
	}
}
