/*
 * Adds PostDebugScene from a coroutine on StartGameFlow. Unlike LoadLoadingSceneTask, it waits one
 * frame before the load call and marks itself ReadyToComplete right after, in that same frame.
 */
using System.Collections;
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class PostDebugTask : Task
    {
        public PostDebugTask(params Task[] taskDependences)
            : base(TaskState.LoadPostDebug, taskDependences)
        {

        }

        public override void execute()
        {
            state = State.Doing;
            StartGameFlow.Instance.StartCoroutine(loadPostDebugCo());
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }

        IEnumerator loadPostDebugCo()
        {
            yield return null;
            Application.LoadLevelAdditive("PostDebugScene");
            state = Task.State.ReadyToComplete;
        }
    }
}
