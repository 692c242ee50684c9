/*
 * Loading task that asks the server for its status. Loading continues only if the request
 * succeeded, the server's game version equals GameInfo.gameVersion, and no maintenance is under
 * way; each failure shows its own notice.
 */
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class GetServerStatusTask : Task
    {
        private ClientAction clientAction;

        public GetServerStatusTask(params Task[] taskDependences)
            : base(TaskState.GetServerStatus, taskDependences)
        {
        }

        public override void execute()
        {
            state = State.Doing;
            Client.getServerStatus(onActionComplete);
        }

        private void onActionComplete(ClientAction ca)
        {
            clientAction = ca;
            // executeComplete casts this action to GetServerStatus, so the callback is expected to
            // deliver that type.
            state = State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            if (!clientAction.success())
            {
                fail(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT, TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT,
                    TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT, delegate
                    {
                        StartGameFlow.Instance.reload();
                    });
                return;
            }

            GetServerStatus serverStatus = (GetServerStatus)clientAction;
            // Any differing version, newer or older, makes the notice's button open GameInfo's
            // marketDir.
            if (serverStatus.getGameVersion() != GameInfo.gameVersion)
            {
                fail(TID.TID_NOTIFICATION_UPDATE_TITLE_TEXT, TID.TID_NOTIFICATION_UPDATE_BODY_TEXT,
                    TID.TID_NOTIFICATION_UPDATE_BTN_TEXT, delegate
                    {
                        Application.OpenURL(Singleton<GameInfo>.Instance.marketDir);
                    });
            }
            else if (serverStatus.getServerMaintenanceCT() > serverStatus.getServerTimeSec())
            {
                // Loading stops while getServerMaintenanceCT() is greater than the server time in
                // seconds. For example, 1000 against 900 stops it, and equal values let it
                // complete.
                fail(TID.TID_NOTIFICATION_MAINTENANCE_BREAK_TITLE_TEXT, TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BODY_TEXT,
                    TID.TID_NOTIFICATION_MAINTENANCE_BREAK_BTN_TEXT, delegate
                    {
                        StartGameFlow.Instance.reload();
                    });
            }
            else
            {
                state = State.Completed;
            }
        }
    }
}
