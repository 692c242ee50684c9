/*
 * Loading task that requests the player's game state from the server. It completes when the reply
 * succeeds; otherwise it fails with a connection-error notice whose button reloads the game flow.
 */
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class DownloadPlayerGSTask : DownloadTask
    {
        public DownloadPlayerGSTask(params Task[] taskDependences)
            : base(TaskState.DownloadPlayerGS, taskDependences)
        {
        }

        public override void execute()
        {
            state = State.Doing;
            clientAction = Client.sendCmd(CMD.GetPlayerGameState, onActionComplete, Client.getClientSingleton().getUID());
            // The pending action is also exposed on StartGameFlow, and the callback later replaces
            // it there with the finished action.
            StartGameFlow.Instance.clientAction = clientAction;
            trackDownloadProgress();
        }

        private void onActionComplete(ClientAction ca)
        {
            clientAction = ca;
            StartGameFlow.Instance.clientAction = ca;
            // executeComplete reads clientAction, so it depends on this callback having already
            // run.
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
            }
            else
            {
                state = State.Completed;
            }
        }
    }
}
