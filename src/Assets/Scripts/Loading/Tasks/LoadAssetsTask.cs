/*
 * Loads textures and sounds synchronously inside execute and goes straight to ReadyToComplete
 * without a Doing state; StartGameFlow completes it on the next frame.
 */
using UnityEngine;

namespace GarnoVik.Loading
{
	public class LoadAssetsTask : Task
	{
		public LoadAssetsTask(params Task[] taskDependences)
			: base(TaskState.LoadAssets, taskDependences)
		{
		}

        public override void execute()
        {
            AssetLoaderHelper helper = new AssetLoaderHelper();
            helper.loadTextures();
            helper.loadSounds();
            state = State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }
	}
}
