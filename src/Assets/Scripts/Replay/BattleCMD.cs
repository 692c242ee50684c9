using GarnoVik.Game;

namespace GarnoVik.Replay
{
    /// <summary>
    /// One recorded action of the attacker: a unit spawned, a spell cast or the end of the battle.
    /// </summary>
    public class BattleCMD
    {
        public CMD cmd;
        public Point cell;
        public ICommonModel model;
        public double timeStamp;
    }
}
