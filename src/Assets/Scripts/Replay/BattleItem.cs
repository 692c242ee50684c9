namespace GarnoVik.Replay
{
    /// <summary>
    /// A unit or spell the attacker took to the battle: how many it had and how many it spawned.
    /// </summary>
    public class BattleItem
    {
        public ICommonModel model;
        public int count;
        public int spawn;
    }
}
