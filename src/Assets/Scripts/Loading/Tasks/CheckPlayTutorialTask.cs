/*
 * Decides near the end of loading whether to open the tutorial. A stored step count under 10 means
 * it is unfinished. With _playTutorialIfNecesary set, TutorialScene is added; with it cleared, the
 * count is written as 10 and the battle-map transition is triggered instead. The task reaches
 * ReadyToComplete within execute.
 */
using UnityEngine;

namespace GarnoVik.Loading
{
    public class CheckPlayTutorialTask : Task
    {
        public CheckPlayTutorialTask(params Task[] taskDependences)
            : base(TaskState.CheckTutorial, taskDependences)
        {

        }

        public override void execute()
        {
            state = State.Doing;
            checkTutorial();
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }

        void checkTutorial()
        {
            // int.Parse throws if the saved value is not an integer. A missing key defaults to "0"
            // and counts as not viewed, for example right after SignUpTask's deleteAll.
            bool tutorialNotViewed = int.Parse(SaveSys.getString("TUTURIAL_STEPS", "0")) < 10;
            if (StartGameFlow.Instance._playTutorialIfNecesary)
            {
                if (tutorialNotViewed)
                {
                    Application.LoadLevelAdditive("TutorialScene");
                }
            }
            else
            {
                if (tutorialNotViewed)
                {
                    SaveSys.setString("TUTURIAL_STEPS", 10.ToString());
                    GameObject.FindObjectOfType<ScenesTransition>().onBattleMapSceneWasLoaded();
                }
            }
            state = State.ReadyToComplete;
        }
    }
}
