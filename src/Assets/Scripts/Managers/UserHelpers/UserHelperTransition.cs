/*
 * Base for a transition: the machine polls checkChangeState on each update, and when it returns
 * true the machine enters the stored next state, or ends if that state is null.
 */
using UnityEngine;

public abstract class UserHelperTransition
{
    protected UserHelperStateMachine _stateMachine;
    protected UserHelperState _nextState;
    public UserHelperTransition(UserHelperStateMachine stateMachine)
    {
        _nextState = null;
        _stateMachine = stateMachine;
    }
    public UserHelperTransition(UserHelperState nextState, UserHelperStateMachine stateMachine)
    {
        _nextState = nextState;
        _stateMachine = stateMachine;
    }




	public abstract bool checkChangeState();

    public void setNextState(UserHelperState nextState)
    {
        _nextState = nextState;
    }
    public UserHelperState getNextState()
    {
        return _nextState;
    }
}
