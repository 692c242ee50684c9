/*
 * Base for a helper state: holds the owning machine and an ordered list of outgoing transitions,
 * which the machine tests first to last on each update.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class UserHelperState
{
    protected UserHelperStateMachine _stateMachine;

	public UserHelperState(UserHelperStateMachine stateMachine)
    {
        _transitions = null;
        _stateMachine = stateMachine;
	}
    public UserHelperState(List<UserHelperTransition> transitions)
    {
        _transitions = transitions;
    }

    public virtual void update(float time) { }
    public abstract void init();
    public abstract void finish();

    /// <summary>
    /// A state the machine reaches needs at least one transition added, since the machine reads
    /// this list's Count on every update and the list stays null otherwise.
    /// </summary>
    List<UserHelperTransition> _transitions;
    /// <summary>
    /// Count cached by the three setters; edits made through the list returned by getTransitions
    /// are not reflected in it.
    /// </summary>
    int _transitionAmount;
    public void setTransition(UserHelperTransition transitions)
    {
        _transitions = new List<UserHelperTransition>();
        _transitions.Add(transitions);
        _transitionAmount = _transitions.Count;

    }
    public void addTransition(UserHelperTransition transitions)
    {
        if (_transitions == null)
        {
            _transitions = new List<UserHelperTransition>();
        }
        _transitions.Add(transitions);
        _transitionAmount = _transitions.Count;
    }
    public void setTransitions(List<UserHelperTransition> transitions)
    {
        _transitions = transitions;
        _transitionAmount = _transitions.Count;
    }

    public List<UserHelperTransition> getTransitions() { return _transitions; }
    public int getTransitionsAmount() { return _transitionAmount; }
}
