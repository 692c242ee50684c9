/*
 * Creates a new account when no credentials exist. execute wipes all SaveSys data and requests
 * sign-up. The callback stores the ClientAction result and marks the task ReadyToComplete, and
 * executeComplete then checks that result.
 */
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class SignUpTask : Task
    {
        private ClientAction clientAction; 

        public SignUpTask(params Task[] taskDependences)
            : base(TaskState.SignUp, taskDependences)
        {
        }

        public override void execute()
        {
            state = State.Doing;
            // Deleting saved data first also resets values such as the tutorial step count that
            // CheckPlayTutorialTask reads.
            SaveSys.deleteAll();
            Client.signUp(onActionComplete);

        }

        private void onActionComplete(ClientAction ca)
        {
            clientAction = ca;
            state = State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            // On failure, a sign-up error dialog offers reload and the task fails, which stops
            // StartGameFlow on its next frame. On success, the dependent LoginTask may start.
            if (!clientAction.success())
            {
				string errorTitle = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_TITLE_TEXT);
				string errorMessage = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_BODY_TEXT);
				string errorBtnText = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_BTN_TEXT);
                ModalPanel.Instance.Choice(errorTitle, errorMessage, errorBtnText, delegate
                {
                    StartGameFlow.Instance.reload();
                });
                state = State.Fail;
            }
            else
            {
                state = State.Completed;
            }
        }
    }
}
