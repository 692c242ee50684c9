/*
 * One recorded battle command: the command, its target cell, an optional model and a timestamp.
 */
using GarnoVik.Game;

namespace GarnoVik.Replay
{
    public class BattleCMD
    {
        public CMD cmd;
        public Point cell;
        public ICommonModel model;
        public double timeStamp;
    }
}
