/*
 * Recomputes the neighbour flags and state of all environment entities with one TID. It indexes
 * them by cell. A side has a neighbour when another same-TID entity sits exactly one total size
 * away, so only equally sized, aligned tiles connect. An entity surrounded on all four sides
 * becomes Middle, and any other becomes Bottom.
 */
using System.Collections.Generic;

public static class EntityProcessor
{
    public enum EntityState
    {
        Bottom,
        Middle
    }

    public static void processEntities(TID tid)
    {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        IList<EnvironmentEntity> envEntities = battleMap.getEnvEntities();

        Dictionary<Point, EnvironmentEntity> byCell = new Dictionary<Point, EnvironmentEntity>();
        for (int i = 0; i < envEntities.Count; i++)
        {
            if (envEntities[i].envModel.TID == tid)
            {
                // When two entities share a cell, the later one replaces the earlier, so only one
                // of them is processed.
                byCell[envEntities[i].cell] = envEntities[i];
            }
        }

        foreach (EnvironmentEntity env in byCell.Values)
        {
            Point size = env.envModel.getTotalSize();
            // Example: a 4x4 piece at (8,8) has its top neighbour at (8,12) and its left neighbour
            // at (4,8).
            bool top = byCell.ContainsKey(env.cell + new Point(0, size.y));
            bool right = byCell.ContainsKey(env.cell + new Point(size.x, 0));
            bool bottom = byCell.ContainsKey(env.cell - new Point(0, size.y));
            bool left = byCell.ContainsKey(env.cell - new Point(size.x, 0));

            env.setNeighbour(EnvironmentEntity.EnvEntityArea.Top, top);
            env.setNeighbour(EnvironmentEntity.EnvEntityArea.Right, right);
            env.setNeighbour(EnvironmentEntity.EnvEntityArea.Bottom, bottom);
            env.setNeighbour(EnvironmentEntity.EnvEntityArea.Left, left);

            EntityState newState = (top && right && bottom && left) ? EntityState.Middle : EntityState.Bottom;
            battleMap.changeEntityState(newState, env);
        }
    }
}
