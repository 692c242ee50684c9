/*
 * Battle entity for a deployed spell. init gives it a new id, joins it to the attacker team,
 * places it on the center cell, plays the deploy effect and builds a GameTrigger from the spell
 * model's fields. Each caught entity gets damage and possibly a steering message. When the trigger
 * is removed the spell marks itself dead. clearShared resets every trigger at once.
 */
using UnityEngine;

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

        // The trigger is not stored on the spell; GameTrigger's static list keeps it running until
        // it removes itself.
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
        // Buildings and units take separate damage values, and zero or negative damage sends no
        // hit message.
        int damage = entity is Building ? spellModel.BuildingDamage : spellModel.UnitDamage;
        if (damage > 0)
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0, getID(), entity.getID(), MessageType.Msg_TakeHitPoints, damage);
        }
        // A target building takes precedence over the move-to-area behaviour, so a move-to-area
        // spell with a target building sends only the building message.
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

    public virtual void clear()
    {
        // Only flips the state; the trigger's handlers stay subscribed.
        state = Status.dead;
    }

    public static void clearShared()
    {
        GameTrigger.clear();
    }
}
