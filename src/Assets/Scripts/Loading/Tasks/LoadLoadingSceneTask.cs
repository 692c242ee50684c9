/*
 * Adds LoadingScene on top of the open scenes from a coroutine on StartGameFlow, so the task sits
 * in Doing until that coroutine resumes.
 */
using UnityEngine;
using System.Collections;

namespace GarnoVik.Loading
{
    public class LoadLoadingSceneTask : Task
    {
        public LoadLoadingSceneTask(params Task[] taskDependences)
            : base(TaskState.LoadLoadScene, taskDependences)
        {

        }

        public override void execute()
        {
            state = State.Doing;
            StartGameFlow.Instance.StartCoroutine(loadLoadingSceneAdditiveCo());
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }

        IEnumerator loadLoadingSceneAdditiveCo()
        {
            Application.LoadLevelAdditive("LoadingScene");
            // Waits one frame after the additive load call before reporting ready, so dependent
            // tasks cannot start in the frame the load was requested.
            yield return null;
            state = Task.State.ReadyToComplete;
        }
    }
}
