/*
 * Checks that the state machine runs states in order, driving flag-based transitions and recording
 * init, update and finish calls in one shared log.
 */
using System.Collections.Generic;
using Xunit;

public class UserHelperStateMachineTests
{
    /// <summary>
    /// Logs each lifecycle call into the shared list so the final assertion sees both states'
    /// interleaving.
    /// </summary>
    class RecordingState : UserHelperState
    {
        public readonly List<string> log;
        readonly string _name;
        public RecordingState(string name, List<string> log, UserHelperStateMachine machine) : base(machine) { _name = name; this.log = log; }
        public override void init() { log.Add("init " + _name); }
        public override void finish() { log.Add("finish " + _name); }
        public override void update(float time) { log.Add("update " + _name); }
    }

    /// <summary>
    /// Holds only once ready is set, so the test picks the update on which a change happens.
    /// </summary>
    class FlagTransition : UserHelperTransition
    {
        public bool ready;
        public FlagTransition(UserHelperState next, UserHelperStateMachine machine) : base(next, machine) { }
        public override bool checkChangeState() { return ready; }
    }

    [Fact]
    public void movesToTheNextStateWhenItsTransitionHoldsAndFinishesAfterTheLast()
    {
        List<string> log = new List<string>();
        UserHelperStateMachine machine = new UserHelperStateMachine();
        RecordingState first = new RecordingState("first", log, machine);
        RecordingState second = new RecordingState("second", log, machine);
        FlagTransition toSecond = new FlagTransition(second, machine);
        FlagTransition toEnd = new FlagTransition(null, machine);
        // Never made ready, so it must not move or end the first state.
        first.addTransition(new FlagTransition(null, machine));
        first.addTransition(toSecond);
        second.setTransition(toEnd);
        machine.setFirstState(first);
        machine.init();

        machine.update(0.1f);
        toSecond.ready = true;
        // Expected to log update first, then finish first and init second.
        machine.update(0.1f);
        machine.update(0.1f);
        Assert.False(machine.isFinish());
        toEnd.ready = true;
        // The transition to null ends the machine after logging update second and finish second.
        machine.update(0.1f);

        Assert.True(machine.isFinish());
        Assert.Equal(new[] { "init first", "update first", "update first", "finish first", "init second", "update second", "update second", "finish second" }, log);
    }
}
