/*
 * Handles two socket messages. The full list of map moves is parsed and merged into BigMap's
 * MoveController, with events raised before and after the merge. The cell-state message passes its
 * "c" array to the big map refresh.
 */
using SimpleJSON;
using SocketIO;

namespace GarnoVik.Game
{
    public class GameUpdate
    {
        public delegate void MovesLoading();
        public event MovesLoading OnMovesStartLoading;
        public event MovesLoading OnMovesLoaded;

        public void onAllMoves(SocketIOEvent socketMsg)
        {
            // This is raised before parsing, so if parsing throws, OnMovesLoaded never follows.
            if (OnMovesStartLoading != null)
                OnMovesStartLoading();

            JSONArray moves = JSONNode.Parse(socketMsg.data.ToString()).AsArray;
            MoveController moveController = Singleton<BigMap>.Instance.getMoveController();
            for (int i = 0; i < moves.Count; i++)
            {
                BigMapMoveInfo moveInfo = GameStateVP400.getBigMapMoveInfoFromJSON(moves[i], moveController);
                // A moveID that is already known is updated in place and an unknown one creates a
                // new item, so resending the same batch does not duplicate moves.
                int indx = moveController.indxOfMoveInfo(moveInfo.moveID);
                if (indx >= 0)
                    moveController.updateMoveInfoAt(indx, moveInfo);
                else
                    moveController.createAndAddMovableItem(moveInfo, moveInfo.moveID);
            }

            if (OnMovesLoaded != null)
                OnMovesLoaded();
        }

        public void onBigMapCellState(SocketIOEvent socketMsg)
        {
            JSONArray cells = JSONNode.Parse(socketMsg.data.ToString())["c"].AsArray;
            Singleton<BigMap>.Instance.getBigMapRefresh().reqDone(cells);
        }
    }
}
