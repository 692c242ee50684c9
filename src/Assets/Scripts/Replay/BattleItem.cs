/*
 * One item used in a battle, with its model, its count and its spawn value.
 */
namespace GarnoVik.Replay
{
    public class BattleItem
    {
        public ICommonModel model;
        public int count;
        public int spawn;
    }
}
