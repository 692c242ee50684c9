using UnityEngine;

/// <summary>
/// A spell cast on a cell of the battle map during an attack. Its kinds react to their triggers.
/// </summary>
public class Spell : BattleMapGameEntity
{
    public SpellModel spellModel;

    protected Building targetBuilding;

    public virtual bool init(BattleMap world, SpellModel spellModel, Point centerCell)
    {
        init(AdminID.getNextValidID(), world);
        this.spellModel = spellModel;
        team = world.getAttackerTeam();
        cell = centerCell;
        updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);

        Vector2 pos = getCenter();
        world.addEffectAndPlay(spellModel.DeployEffect, 0, pos.x, pos.y);

        onSpellSpawn(this);
        return true;
    }

    public override Point getCenterCell()
    {
        return cell;
    }

    public override ICommonModel getCommonModel()
    {
        return spellModel;
    }

    public void setTargetBuilding(Building building)
    {
        targetBuilding = building;
    }

    protected virtual void onTriggerHandler(BattleMapGameEntity entity)
    {
    }

    protected virtual void onRemoveTriggerHandler()
    {
        clear();
    }

    /// <summary>
    /// The spell ends.
    /// </summary>
    public virtual void clear()
    {
        state = Status.dead;
    }

    /// <summary>
    /// The battle is over: the triggers laid on the map and what the shared ones caught are forgotten.
    /// </summary>
    public static void clearShared()
    {
        GameTrigger.clear();
    }
}
