/*
 * Sends the main player's node data to the server. execute only marks the task ready, so the work
 * happens in executeComplete, which sets Completed directly instead of waiting another frame.
 */
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Loading
{
    public class UpdateNodeProps : Task
    {
        public UpdateNodeProps(params Task[] taskDependences)
            : base(TaskState.UpdateNodeProps, taskDependences)
        {

        }

        public override void execute()
        {
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            Point gridPosition = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
            // Builds an object with i (player ID), m.x and m.y (map cell), n.o and n.l (player
            // level), with the numbers as strings. n.o is nowSec plus 120, so 5000 gives "5120".
            SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse("{}").AsObject;
            node["i"] =  Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
            node["m"]["x"] =  gridPosition.x.ToString();
            node["m"]["y"] =  gridPosition.y.ToString();
            node["n"]["o"] =  ((int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec()+120).ToString();
            node["n"]["l"] =  Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString();
            Client.emitCmd(CMD.NodeUpdate, node.ToString());
            state = Task.State.Completed;
        }
    }
}
