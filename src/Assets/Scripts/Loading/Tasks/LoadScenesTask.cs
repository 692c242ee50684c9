/*
 * Hides the logo and loading camera, then adds StartScene, BattleMapScene, BigMapScene and
 * VillageScene one per frame. It reports progress of 0.2, 0.4, 0.6, 0.8 and 1 along the way and
 * becomes ReadyToComplete after the last scene.
 */
using UnityEngine;
using System.Collections;

namespace GarnoVik.Loading
{
	public class LoadScenesTask : Task
    {
        public LoadScenesTask(params Task[] taskDependences)
            : base(TaskState.LoadScenes, taskDependences)
        {

        }

        public override void execute()
        {
            state = State.Doing;
            StartGameFlow.Instance.StartCoroutine(loadScenes());
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }

        IEnumerator loadScenes()
        {
            StartGameFlow.Instance.logoAndLoadingSceneCameraActive(false);
            Application.LoadLevelAdditive("StartScene");
            setProgress(0.2f);
            yield return null;
            Application.LoadLevelAdditive("BattleMapScene");
            setProgress(0.4f);
            yield return null;
            Application.LoadLevelAdditive("BigMapScene");
            setProgress(0.6f);
            yield return null;
            // Runs a frame after BigMapScene was requested, when BigMap.Instance is expected to be
            // set. The big map is closed, registered with SceneManager, and its first child
            // hidden.
            BigMap.Instance.onClose();
            SceneManager.Instance.setBigmapOpbject(BigMap.Instance);
            BigMap.Instance.transform.GetChild(0).gameObject.SetActive(false);
            Application.LoadLevelAdditive("VillageScene");
            setProgress(0.8f);
            yield return null;
            // GameObject.Find returns null if no active object named VillageObjects exists.
            SceneManager.Instance.villageScene = GameObject.Find("VillageObjects");
            setProgress(1f);
            state = State.ReadyToComplete;
        }
    }
}
