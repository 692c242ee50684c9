/*
 * Asks the scene manager to load the main player's game state and waits for its battle map loaded
 * event. The handler unsubscribes itself, refreshes every resource listener of the main player and
 * sets ReadyToComplete; executeComplete then sets Completed.
 */
using UnityEngine;

namespace GarnoVik.Loading
{
    public class LoadPlayerGSTask : Task
    {
        public LoadPlayerGSTask(params Task[] taskDependences)
            : base(TaskState.LoadPlayerGS, taskDependences)
        {
        }

        public override void execute()
        {
            state = State.Doing;
            // Subscribed before the load call, so an event raised during that call still reaches
            // the handler.
            SceneManager.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
            SceneManager.Instance.loadMainPlayerGameState();
        }

        private void onBattleMapSceneWasLoaded()
        {
            SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().updateAllListeners();
            state = State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }
    }
}
