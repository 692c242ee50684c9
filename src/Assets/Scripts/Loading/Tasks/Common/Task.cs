/*
 * Defines the base state machine that StartGameFlow polls each frame. A task stays in NotStarted
 * until every dependency is Completed. Its execute and executeComplete overrides then move it
 * toward Completed, or it sets Fail to stop the flow. DownloadTask adds progress reporting by
 * polling a subclass-supplied ClientAction on a coroutine owned by StartGameFlow.
 */
using UnityEngine;
using System.Collections;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public abstract class Task
    {
        public const float SOCKET_TIME_OUT = 60f;

        public enum State
        {
            NotStarted,
            Doing,
            ReadyToComplete,
            Completed,
            Fail
        }

        public delegate void TaskProgressChanged(float progress);
        public event TaskProgressChanged OnTaskProgressChanged;

        public TaskState id;
        private Task[] taskDependences;

        public State state;
        public float progress;

        public abstract void execute();
        public abstract void executeComplete();

        public Task(TaskState id, params Task[] taskDependences)
        {
            this.id = id;
            this.taskDependences = taskDependences;
        }

        public bool canExecute()
        {
            // The scan stops at the first dependency that is not Completed, and a task with no
            // dependencies can start as soon as it is NotStarted.
            bool ret = state == State.NotStarted;
            if (ret && taskDependences != null)
            {
                int iTask = taskDependences.Length;
                while (ret && iTask-- > 0)
                {
                    ret = taskDependences[iTask].state == State.Completed;
                }
            }
            return ret;
        }

        public bool isCompleted()
        {
            bool ret = state == State.Completed;
            if (ret && taskDependences != null)
            {
                int iTask = taskDependences.Length;
                while (ret && iTask-- > 0)
                {
                    ret = taskDependences[iTask].state == State.Completed;
                }
            }
            return ret;
        }

        public bool isReadyToComplete()
        {
            return state == State.ReadyToComplete;
        }

        public bool isFail()
        {
            return state == State.Fail;
        }

        public void setProgress(float progress)
        {
            this.progress = progress;
            if (OnTaskProgressChanged != null)
            {
                OnTaskProgressChanged(this.progress);
            }
        }

        /// <summary>
        /// Looks up three localized texts and shows a single-button modal that runs action. It then
        /// sets Fail, which StartGameFlow.Update detects and uses to halt the whole flow.
        /// </summary>
        protected void fail(TID title, TID body, TID btn, UnityEngine.Events.UnityAction action)
        {
            string errorTitle = TextModel.findByNameAndReplaceLbs(title);
            string errorMessage = TextModel.findByNameAndReplaceLbs(body);
            string errorBtnText = TextModel.findByNameAndReplaceLbs(btn);
            ModalPanel.Instance.Choice(errorTitle, errorMessage, errorBtnText, action);
            state = State.Fail;
        }
    }

    public abstract class DownloadTask : Task
    {
        /// <summary>
        /// Must be set by the subclass before trackDownloadProgress, because the tracker reads it
        /// on every frame.
        /// </summary>
        protected ClientAction clientAction;

        public DownloadTask(TaskState taskState, params Task[] taskDependences)
            : base(taskState, taskDependences)
        {
        }

        public void trackDownloadProgress()
        {
            // The coroutine runs on StartGameFlow, so the StopAllCoroutines call made there on
            // failure ends the tracking too.
            StartGameFlow.Instance.StartCoroutine(trackProgress());
        }

        private IEnumerator trackProgress()
        {
            float currentProgress = clientAction.getProgress();
            while (currentProgress < 1f)
            {
                // Progress only ever rises: reads of 0.2, 0.1 and 0.5 report 0.2 and 0.5. Once
                // getProgress reaches 1 the loop ends and 1 is reported as the final value.
                if (currentProgress > progress)
                {
                    setProgress(currentProgress);
                }
                yield return null;
                currentProgress = clientAction.getProgress();
            }
            setProgress(1f);
        }
    }
}
