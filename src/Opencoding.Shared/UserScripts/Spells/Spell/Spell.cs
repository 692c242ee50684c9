using UnityEngine;

/// <summary>
/// A spell cast on a cell of the battle map during an attack. It lays a trigger as its model says (teams, entities,
/// radius, delay, duration, targets a second); each entity the trigger catches takes the model's damage for its kind,
/// and the spell ends with its trigger. A spell cast on a building sends the units it catches against it
/// (Msg_AffectedByABTrigger); the move to area spell sends them to its cell (Msg_AffectedByMoveToAreaTrigger).
/// Its kinds react to the trigger in their own way.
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

        GameTrigger trigger = new GameTrigger(team.getTeamAction(), new GameTrigger.TriggerProfile(spellModel.AffectTeam, spellModel.AffectEntities,
            spellModel.Shared, spellModel.TID, spellModel.TriggerTargetPerSec, spellModel.StartDelay, spellModel.DurationActive, spellModel.Radius, centerCell));
        trigger.OnTrigger += onTriggerHandler;
        trigger.OnRemoveTrigger += onRemoveTriggerHandler;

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
        int damage = entity is Building ? spellModel.BuildingDamage : spellModel.UnitDamage;
        if (damage > 0)
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0, getID(), entity.getID(), MessageType.Msg_TakeHitPoints, damage);
        }
        if (targetBuilding != null)
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0, getID(), entity.getID(), MessageType.Msg_AffectedByABTrigger, targetBuilding);
        }
        else if (spellModel.TID == TID.TID_SPELL_MOVE_TO_AREA)
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0, getID(), entity.getID(), MessageType.Msg_AffectedByMoveToAreaTrigger, cell);
        }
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
