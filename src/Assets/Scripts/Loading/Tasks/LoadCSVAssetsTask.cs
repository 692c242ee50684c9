/*
 * Runs the CSV loading coroutine on StartGameFlow and forwards its progress reports. The task
 * becomes ReadyToComplete only when a report equals exactly 1f; until then it stays in Doing.
 */
using UnityEngine;

namespace GarnoVik.Loading
{
	public class LoadCSVAssetsTask : Task
	{
		public LoadCSVAssetsTask(params Task[] taskDependences)
			: base(TaskState.LoadCSVAssets, taskDependences)
		{
		}

        public override void execute()
        {
            state = State.Doing;
            StartGameFlow.Instance.StartCoroutine(new AssetLoaderHelper().loadCSV(csvProgress));
        }

        private void csvProgress(float progress)
        {
            setProgress(progress);
            if (progress == 1f)
            {
                state = State.ReadyToComplete;
            }
        }

         public override void executeComplete()
        {
            state = State.Completed;
        }
	}
}
