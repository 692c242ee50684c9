/*
 * Loads only the language CSV, synchronously in execute, and moves straight to ReadyToComplete. In
 * StartGameFlow it has no dependencies, and GetServerStatusTask waits on it.
 */
using UnityEngine;

namespace GarnoVik.Loading
{
    public class LoadLanguageCSVAssetsTask : Task
    {
        public LoadLanguageCSVAssetsTask(params Task[] taskDependences)
            : base(TaskState.LoadLanguageCSVAssets, taskDependences)
        {
        }

        public override void execute()
        {
            AssetLoaderHelper assetLoader = new AssetLoaderHelper();
            assetLoader.loadLanguageCSVOnly();
            state = State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }
    }
}
