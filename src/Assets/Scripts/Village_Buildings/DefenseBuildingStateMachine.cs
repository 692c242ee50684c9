/*
 * Holds one current state for a defense building and forwards each update tick to that state's
 * execute. changeState runs exit on the old state and enter on the new one; setCurrentState swaps
 * without calling either.
 */
using UnityEngine;

public class DefenseBuildingStateMachine
{
	private DefenseBuilding _owner;
	private State _currentState;

	public DefenseBuildingStateMachine(DefenseBuilding owner)
	{
		_owner = owner;
	}

	public void setCurrentState(State state)
	{
		_currentState = state;
	}

	public void update(float dt)
	{
		if (_currentState != null)
		{
			_currentState.execute(_owner, dt);
		}
	}

	public void changeState(State newState)
	{
		if (_currentState != null)
		{
			_currentState.exit(_owner);
		}
		_currentState = newState;
		// enter is called without a null check, so newState must not be null.
		_currentState.enter(_owner);
	}

	public State getCurrentState()
	{
		return _currentState;
	}

	public bool isInState(State state)
	{
		// Compares runtime types, so two FreezeDefenseBuildingState objects with different times
		// count as the same state.
		return _currentState != null && _currentState.GetType() == state.GetType();
	}
}
