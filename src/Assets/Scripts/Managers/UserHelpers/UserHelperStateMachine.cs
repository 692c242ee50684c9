/*
 * Steps a helper through states: each update runs the current state's update, then tests its
 * transitions in order and follows the first that fires. A null next state, or a finish called
 * from inside a state's finish, ends the machine. setFirstState must come before init, which
 * enters that state.
 */
using UnityEngine;

public class UserHelperStateMachine
{
	protected UserHelperState _currentState;

    protected bool _finished;

    /// <summary>
    /// Index of the transition that fired, kept as a field so nextState reads the same one.
    /// </summary>
    int _index;

	public UserHelperStateMachine ()
	{
	}

    public virtual void init()
    {
        _finished = false;
        if (_currentState != null)
        {
            _currentState.init();
        }
    }
	public virtual void update (float time)
	{

        if (isFinish() || _currentState == null)
        {
            return;
        }

        _currentState.update(time);
        _index = 0;
        while (_index < _currentState.getTransitions().Count)
        {
            if (_currentState.getTransitions()[_index].checkChangeState())
            {
                nextState();
                return;
            }
            _index ++;
        }


	}
    public virtual void nextState()
    {
        _currentState.finish();
        // A state may end the machine in its own finish; returning here keeps a finished machine
        // from entering another state.
        if (isFinish())
        {
            return;
        }
        _currentState = _currentState.getTransitions()[_index].getNextState();
        if(_currentState != null)
        {
        _currentState.init();
        }
        else
        {

            finish();
        }
    }

    public virtual void finish()
    {
        _finished = true;
        _currentState = null;
    }

    public void setFirstState(UserHelperState currentState)
    {
        _currentState = currentState;
    }
    public void setFinish(bool finished)
    {
        _finished = finished;
    }

    public bool isFinish()
    {
        return _finished;
    }

}
