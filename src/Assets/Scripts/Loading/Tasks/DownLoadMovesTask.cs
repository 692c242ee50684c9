/*
 * Requests all moves over the socket and waits on the game-updates events. The start event sets
 * movesStartLoading, and the loaded event makes the task ReadyToComplete; each handler removes
 * itself. After SOCKET_TIME_OUT seconds, the task fails with a connection-error dialog only if
 * loading never started. Once loading has started, completion waits for the loaded event with no
 * time limit.
 */
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class DownLoadMovesTask : Task
    {
        private bool movesStartLoading = false;

        public DownLoadMovesTask(params Task[] taskDependences)
            : base(TaskState.DownloadMoves, taskDependences)
        {

        }

        public override void execute()
        {
            state = State.Doing;
            // Handlers are attached before CMD.AllMoves is emitted, so events raised in reply can
            // reach them.
            Client.getGameUpates().OnMovesStartLoading += movesStartLoadingFunc;
            Client.getGameUpates().OnMovesLoaded += movesLoadedFunc;
			Client.turnBigMapMovesNotificationsOn(true);
            Client.emitCmd(CMD.AllMoves);
            StartGameFlow.Instance.waitThenCallFunc(SOCKET_TIME_OUT, failIfDoing);
		}

		void failIfDoing()
		{
			if (!movesStartLoading)
			{
                state = State.Fail;
				string errorTitle = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT);
				string errorMessage =  TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT);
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

        public void movesStartLoadingFunc()
        {
            Client.getGameUpates().OnMovesStartLoading -= movesStartLoadingFunc;
            movesStartLoading = true;
        }

        public void movesLoadedFunc()
        {
            Client.getGameUpates().OnMovesLoaded -= movesLoadedFunc;
            state = State.ReadyToComplete;
        }

    }
}
