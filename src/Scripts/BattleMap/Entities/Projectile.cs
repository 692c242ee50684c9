/*
 * Flies a projectile in a straight line from the shooter's centre, raised by StartHeight, to a
 * fixed target point, moving Speed units per second on each update call. On arrival it plays the
 * shooter's hit effect and damages the shooter's opponent team. With a positive damage radius,
 * every alive opponent in range is hit. Otherwise only the in-range opponent whose centre cell is
 * nearest the impact cell is hit. Damage is sent as a Msg_TakeHitPoints message with no delay.
 * SaveState and AssertState write and check the name and position in thousandths so replays can be
 * compared.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Set on arrival; after that update returns at once and isDead reports true.
    /// </summary>
    public bool bImpacted;

    private ProjectileModel _model;
    private BattleMapGameEntity _shooter;
    private int _damage;
    private int _damageRadius;
    private bool _showDamageFloatingNumber;
    private bool _criticalHit;
    private Vector2 _pos;
    private Vector2 _target;
    private Transform _transform;

    public void init(ProjectileModel model, BattleMapGameEntity shooter, int damage, int damageRadius,
        Vector2 target, bool showDamageFloatingNumberOnInpact, bool criticalHit)
    {
        _model = model;
        _shooter = shooter;
        _damage = damage;
        _damageRadius = damageRadius;
        _showDamageFloatingNumber = showDamageFloatingNumberOnInpact;
        _criticalHit = criticalHit;
        _target = target;
        _pos = shooter.getCenter() + new Vector2(0, model.StartHeight);
        _transform = transform;
        bImpacted = false;
        setPosition();
    }

    public bool isDead()
    {
        return bImpacted;
    }

    public void update(float dt)
    {
        if (bImpacted)
        {
            return;
        }

        Vector2 toTarget = _target - _pos;
        float step = _model.Speed * dt;
        // Compares squared lengths to avoid a square root, and snaps to the target when it is
        // within this frame's step so the projectile never overshoots. Example: Speed 10 and dt
        // 0.1 give step 1, so a target 0.8 away is reached this frame.
        if (toTarget.sqrMagnitude <= step * step)
        {
            _pos = _target;
            bImpacted = true;
            impact();
        }
        else
        {
            _pos += toTarget.normalized * step;
        }
        setPosition();
    }

    private void impact()
    {
        ICommonEffectModel effectModel = _shooter.getCommonModel() as ICommonEffectModel;
        if (effectModel != null)
        {
            _shooter.battleMap.addEffectAndPlay(effectModel.getHitEffect(), 0, _target.x, _target.y);
        }

        Team opponents = _shooter.team.getOpponent();
        // Range tests work in grid cells, so the world target is converted to its cell.
        Point impactCell = _target.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        BattleMapGameEntity closest = null;
        // Starts at int.MaxValue so the first in-range entity becomes the single-target candidate.
        int closestDistSq = int.MaxValue;

        IList<Unit> units = opponents.getUnits();
        for (int i = 0; i < units.Count; i++)
        {
            Unit unit = units[i];
            // Spawning or dead units can't be hit.
            if (!unit.isSpawning() && unit.isAlive())
            {
                checkHit(unit, unit.cell, impactCell, ref closest, ref closestDistSq);
            }
        }
        IList<Building> buildings = opponents.getBuildings();
        for (int i = 0; i < buildings.Count; i++)
        {
            Building building = buildings[i];
            if (building.isAlive())
            {
                // Buildings are tested from their blocking pivot cell, while units use their cell.
                checkHit(building, building.getBlockingPivotCell(), impactCell, ref closest, ref closestDistSq);
            }
        }

        // With area damage, checkHit has already dispatched every hit, so only the single-target
        // case is handled here.
        if (_damageRadius <= 0 && closest != null)
        {
            hit(closest);
        }
    }

    private void checkHit(BattleMapGameEntity entity, Point pivot, Point impactCell, ref BattleMapGameEntity closest, ref int closestDistSq)
    {
        if (!TileUtils.insideRangeEllipse(impactCell.x, impactCell.y, 1, 1, pivot.x, pivot.y, entity.cellsCollW, entity.cellsCollH, _damageRadius, Comparation.lessOrEqual))
        {
            return;
        }
        // Area damage hits each in-range entity at once and skips the nearest-entity search.
        if (_damageRadius > 0)
        {
            hit(entity);
            return;
        }
        int distSq = impactCell.distSq(entity.getCenterCell());
        // A strict comparison keeps the earlier entity on ties, and units are checked before
        // buildings, so a unit wins a tie.
        if (distSq < closestDistSq)
        {
            closest = entity;
            closestDistSq = distSq;
        }
    }

    private void hit(BattleMapGameEntity entity)
    {
        Singleton<MessageDispatcher>.Instance.DispatchMsg(0, _shooter.getID(), entity.getID(), MessageType.Msg_TakeHitPoints, _damage);
    }

    private void setPosition()
    {
        // Keeps the current z so the projectile's depth stays unchanged.
        _transform.position = new Vector3(_pos.x, _pos.y, _transform.position.z);
        if (_model.UseRotate)
        {
            Vector2 dir = _target - _pos;
            // Points along the remaining path. After impact dir is zero and Atan2(0,0) gives angle
            // 0.
            _transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        }
    }

    public void SaveState(GarnoVik.Replay.GarnovikTMemoryStream memStream)
    {
        memStream.WriteString(_model.Name);
        // Flooring the value times 1000 stores an integer accurate to 0.001, e.g. 1.2345 becomes
        // 1234.
        memStream.WriteInt(Mathf.FloorToInt(_pos.x * 1000));
        memStream.WriteInt(Mathf.FloorToInt(_pos.y * 1000));
    }

    public void AssertState(GarnoVik.Replay.GarnovikTMemoryStream memStream)
    {
        // Reads in the same order SaveState writes: name, x, y.
        memStream.LogAssertValue(_model.Name, "Projectile::name", GarnoVik.Replay.MediaReplay.sb);
        memStream.LogAssertValue(Mathf.FloorToInt(_pos.x * 1000), "Projectile::pos.x", GarnoVik.Replay.MediaReplay.sb);
        memStream.LogAssertValue(Mathf.FloorToInt(_pos.y * 1000), "Projectile::pos.y", GarnoVik.Replay.MediaReplay.sb);
    }
}
