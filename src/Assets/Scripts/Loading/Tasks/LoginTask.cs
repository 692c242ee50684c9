/*
 * Loading task that logs the client in. Success completes the task; a not-found answer offers to
 * delete all saved data and reload; any other failure shows a connection error with a reload
 * button.
 */
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class LoginTask : Task
    {
        private ClientAction clientAction;

        public LoginTask(params Task[] taskDependences)
            : base(TaskState.Login, taskDependences)
        {
        }

        public override void execute()
        {
            state = State.Doing;
            Client.login(onActionComplete);
        }

        private void onActionComplete(ClientAction ca)
        {
            clientAction = ca;
            state = State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            // success is checked before notFound, so only failed requests reach the not-found
            // branch.
            if (clientAction.success())
            {
                state = State.Completed;
            }
            else if (clientAction.notFound())
            {
                fail(TID.TID_NOTIFICATION_USER_NOT_FOUND_TITLE_TEXT, TID.TID_NOTIFICATION_USER_NOT_FOUND_BODY_TEXT,
                    TID.TID_NOTIFICATION_USER_NOT_FOUND_BTN_TEXT, delegate
                    {
                        // All saved data is deleted before reloading, so the next attempt does not
                        // start from the same saved state.
                        SaveSys.deleteAll();
                        StartGameFlow.Instance.reload();
                    });
            }
            else
            {
                fail(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT, TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT,
                    TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT, delegate
                    {
                        StartGameFlow.Instance.reload();
                    });
            }
        }
    }
}
