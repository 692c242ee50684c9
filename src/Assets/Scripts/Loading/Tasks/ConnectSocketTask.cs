/*
 * Connects the client socket as a loading step with a timeout. execute registers a socket callback
 * and starts the connection. The first connected callback moves the task to ReadyToComplete. If
 * the task is still Doing after SOCKET_TIME_OUT seconds, it fails with a dialog whose button
 * reloads the flow.
 */
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class ConnectSocketTask : Task
    {
        public ConnectSocketTask(params Task[] taskDependences)
            : base(TaskState.SetupSocket, taskDependences)
        {
        }

        public override void execute()
        {
            state = State.Doing;
            Client.registerOnSocketStateChanded(socketStateChanged);
            Client.connectSocketClient();
            StartGameFlow.Instance.waitThenCallFunc(SOCKET_TIME_OUT, failIfDoing);
        }

        void failIfDoing()
        {
            // A connection that arrived before the timeout has already moved the task out of
            // Doing, so this late callback does nothing.
            if (state == State.Doing)
            {
                state = State.Fail;
				string errorTitle = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT);
				string errorMessage = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT);
				string errorBtnText = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT);
                ModalPanel.Instance.Choice(errorTitle, errorMessage, errorBtnText, delegate
                {
                    StartGameFlow.Instance.reload();
                });
            }
        }

        public override void executeComplete()
        {
            state = State.Completed;
        }

        private void socketStateChanged(bool connected)
        {
            // Disconnect notifications are ignored, which keeps the task and its registration
            // waiting for a connect.
            if (!connected) return;
            Client.turnServerNotificationsOn(true);
            Client.unRegisterOnSocketStateChanded(socketStateChanged);
            state = State.ReadyToComplete;
        }
    }
}
