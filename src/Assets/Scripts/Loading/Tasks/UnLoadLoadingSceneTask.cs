/*
 * Removes LoadingScene after the final loading steps. In StartGameFlow it waits on node update,
 * moves, player data and tutorial check. execute schedules unload one frame later, and unload
 * unloads the scene by name and marks the task ReadyToComplete.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarnoVik.Loading
{
	public class UnLoadLoadingSceneTask : Task
    {
        public UnLoadLoadingSceneTask(params Task[] taskDependences)
            : base(TaskState.UnLoadLoadScene, taskDependences)
        {

        }

        public override void execute()
        {
            state = State.Doing;
            StartGameFlow.Instance.waitFramesThenCallFunc(1, unload);
        }

        void unload()
        {
            UnityEngine.SceneManagement.SceneManager.UnloadScene("LoadingScene");
            state = State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }
    }
}
