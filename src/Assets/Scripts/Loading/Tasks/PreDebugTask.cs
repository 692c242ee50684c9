/*
 * Adds PreDebugScene a frame after execute, then reports ReadyToComplete. Its constructor passes
 * null as the dependency array, which Task treats as no dependencies, so canExecute is true from
 * the start.
 */
using System.Collections;
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class PreDebugTask : Task
    {
        public PreDebugTask()
            : base(TaskState.LoadPreDebug, null)
        {

        }

        public override void execute()
        {
            state = State.Doing;
            StartGameFlow.Instance.StartCoroutine(loadPreDebugCo());
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }

        IEnumerator loadPreDebugCo()
        {
            yield return null;
            Application.LoadLevelAdditive("PreDebugScene");
            state = Task.State.ReadyToComplete;
        }
    }
}
