/*
 * A defending trap that begins alive or already triggered, and in the triggered case it starts
 * dead. During attacks or replays an untriggered trap registers a GameTrigger that targets enemy
 * units within its trigger radius. The first firing removes the trigger, marks the trap dead,
 * plays the effect and swaps in the triggered sprite. It then sends delayed damage and transform
 * messages to attacker units within the damage radius. Upgrade listeners replace trapModel with
 * the next level when a finished upgrade did not begin during creation.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trap : BattleMapGameEntity
{
    public TrapModel trapModel;

    /// <summary>
    /// True only between the start of an upgrade made after creation and that upgrade's finish.
    /// </summary>
    private bool _upgradingToNextLevel;
    private GameTrigger _gameTrigger;

    public virtual bool init(BattleMap world, TrapModel trapModel, Team team, Point cell, int id, bool triggered)
    {
        init(id, world);
        this.trapModel = trapModel;
        this.team = team;
        cellsCollW = trapModel.Width;
        cellsCollH = trapModel.Height;
        state = triggered ? Status.dead : Status.alive;
        setCell(cell);

        // Upgrade listeners are added only when a controller exists.
        if (battleMapEntityController != null)
        {
            getListenersInterface().addStartUpgradeListener(onStartUpgrade);
            getListenersInterface().addFinishUpgradeListener(onFinishUpgrade);
        }

        // Drops any trigger left from an earlier init before a new one may be made.
        removeTrigger();
        if (!triggered && Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            GameTrigger.TriggerProfile profile = new GameTrigger.TriggerProfile(AffectToTeam.Enemy, AffectToEntities.Units, false,
                trapModel.TID, Mathf.CeilToInt(trapModel.TriggerTargetPerSec), 0, 0, trapModel.TriggerRadius, getCenterCell());
            _gameTrigger = new GameTrigger(TeamAction.defend, profile);
            _gameTrigger.OnTrigger += onTrigger;
        }
        return true;
    }

    private void onTrigger(BattleMapGameEntity entity)
    {
        // Removing the trigger first makes the trap fire only once.
        removeTrigger();
        state = Status.dead;

        Vector2 pos = getCenter();
        battleMap.addEffectAndPlay(trapModel.Effect, 0, pos.x, pos.y);

        SpriteRenderer spriteRenderer = myTransform.Find("Sprite").GetComponent<SpriteRenderer>();
        SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(trapModel.ExportNameBase);
        spriteRenderer.sprite = SpriteCache.Instance.spriteFrameByName(trapModel.ExportNameTriggered, spriteInfo.fileName);

        // A trap transforms units when its model names a unit.
        bool transforms = !string.IsNullOrEmpty(trapModel.getUnitName());
        // A trap with no damage and no transform stops after the visuals.
        if (trapModel.Damage <= 0 && !transforms)
        {
            return;
        }
        Point center = getCenterCell();
        List<Unit> victims = new List<Unit>();
        // Victims are collected first, in the attacker team's list order, which decides who is
        // transformed.
        IList<Unit> units = battleMap.getAttackerTeam().getUnits();
        for (int i = 0; i < units.Count; i++)
        {
            Unit unit = units[i];
            if (!unit.isSpawning() && unit.isAlive()
                && TileUtils.insideRangeEllipse(center.x, center.y, 1, 1, unit.cell.x, unit.cell.y, unit.cellsCollW, unit.cellsCollH, trapModel.DamageRadius, Comparation.lessOrEqual))
            {
                victims.Add(unit);
            }
        }
        for (int i = 0; i < victims.Count; i++)
        {
            if (trapModel.Damage > 0)
            {
                Singleton<MessageDispatcher>.Instance.DispatchMsg(trapModel.HitDelay, getID(), victims[i].getID(), MessageType.Msg_TakeHitPoints, trapModel.Damage);
            }
            // Damage goes to every victim, but only the first getMaxUnits victims are transformed.
            if (transforms && i < trapModel.getMaxUnits())
            {
                Singleton<MessageDispatcher>.Instance.DispatchMsg(trapModel.HitDelay, getID(), victims[i].getID(), MessageType.Msg_TransformTo, trapModel);
            }
        }
    }

    private void removeTrigger()
    {
        if (_gameTrigger != null)
        {
            _gameTrigger.remove();
            _gameTrigger = null;
        }
    }

    public override void destroy()
    {
        base.destroy();
        // Removes the trigger so a destroyed trap can't fire.
        removeTrigger();
    }

    private void onStartUpgrade()
    {
        _upgradingToNextLevel = !getController().isCreating();
    }

    private void onFinishUpgrade(bool ok)
    {
        if (ok && _upgradingToNextLevel)
        {
            // When no next-level row exists, the current model stays.
            TrapModel nextLevel = BaseModel<TrapModel>.getByTID(trapModel.TID, trapModel.Level + 1);
            if (nextLevel != null)
            {
                trapModel = nextLevel;
            }
        }
        // Reset whatever the outcome, so the next upgrade starts clean.
        _upgradingToNextLevel = false;
    }

    public override ICommonModel getCommonModel()
    {
        return trapModel;
    }

    public override void setCell(Point newCell)
    {
        base.setCell(newCell);
        updateCenter();
    }

    public override void updateCenter()
    {
        center = getCenterCell().gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
    }
}
