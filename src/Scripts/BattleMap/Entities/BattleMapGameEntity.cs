/*
 * Base for battle map entities such as units, buildings and spells. It holds the map, team, grid
 * cell and footprint, hit points and alive or dead state. Static lifecycle events are raised by
 * subclasses through the protected helpers and cleared by resetListeners. Per-instance
 * customization events forward view requests to listeners. handleMessage applies Msg_TakeHitPoints
 * and tells the sender with Msg_YouKillMe when that hit kills the entity; other messages go to the
 * base class.
 */
using UnityEngine;

public class BattleMapGameEntity : BaseGameEntity
{
    public enum Status
    {
        alive,
        dead
    }

    public delegate void CustomizationChanged(string custStr, bool fadeIn);
    public delegate void CustomizationColorChanged(string custStr, Color color);
    public delegate void CustomizationTintByColor(string custStr, float sec, Color startColor, Color endColor);
    public delegate void CustomizationBlinkBy(string custStr, float startDelay, float blinkTime, int nTimes, bool isVisible, float minAlpha, float maxAlpha);

    public event CustomizationChanged OnCustomizationChanged;
    public event CustomizationColorChanged OnCustomizationColorChanged;
    public event CustomizationTintByColor OnCustomizationTintByColor;
    public event CustomizationBlinkBy OnCustomizationBlinkBy;
    public event RemoveAllActions OnRemoveAllActions;

    /// <summary>
    /// These static events outlive any one battle; resetListeners drops all their subscribers.
    /// </summary>
    public static event BuildingDelegate BuildingSpawnEvent;
    public static event BuildingDelegate BuildingTakeHitPointsEvent;
    public static event BuildingDelegate BuildingDestroyedEvent;
    public static event UnitDelegate UnitPreSpawnEvent;
    public static event UnitDelegate UnitPostSpawnEvent;
    public static event UnitDelegate UnitDiedEvent;
    public static event SpellDelegate SpellSpawnEvent;

    public BattleMap battleMap;
    public Team team;
    public Point cell;
    /// <summary>
    /// Footprint size in cells; GameTrigger uses it for its distance and range tests.
    /// </summary>
    public int cellsCollW = 1;
    public int cellsCollH = 1;
    public int hitPoints;
    public Status state = Status.alive;
    public AnimatorSystem animSys;
    public CustomizationSystem customizationSys;

    protected BattleMapEntityController battleMapEntityController;
    protected float boundingRadius;
    protected Vector2 center;

    #region static events
    public static void resetListeners()
    {
        BuildingSpawnEvent = null;
        BuildingTakeHitPointsEvent = null;
        BuildingDestroyedEvent = null;
        UnitPreSpawnEvent = null;
        UnitPostSpawnEvent = null;
        UnitDiedEvent = null;
        SpellSpawnEvent = null;
    }

    public static void onBuildingSpawn(Building building)
    {
        if (BuildingSpawnEvent != null)
        {
            BuildingSpawnEvent(building);
        }
    }

    protected static void onBuildingTakeHitPoints(Building building)
    {
        if (BuildingTakeHitPointsEvent != null)
        {
            BuildingTakeHitPointsEvent(building);
        }
    }

    protected static void onBuildingDestroyed(Building building)
    {
        if (BuildingDestroyedEvent != null)
        {
            BuildingDestroyedEvent(building);
        }
    }

    protected static void onUnitPreSpawn(Unit unit)
    {
        if (UnitPreSpawnEvent != null)
        {
            UnitPreSpawnEvent(unit);
        }
    }

    protected static void onUnitPostSpawn(Unit unit)
    {
        if (UnitPostSpawnEvent != null)
        {
            UnitPostSpawnEvent(unit);
        }
    }

    protected static void onUnitDied(Unit unit)
    {
        if (UnitDiedEvent != null)
        {
            UnitDiedEvent(unit);
        }
    }

    protected static void onSpellSpawn(Spell spell)
    {
        if (SpellSpawnEvent != null)
        {
            SpellSpawnEvent(spell);
        }
    }
    #endregion

    public virtual bool init(int id, BattleMap world)
    {
        base.init(id);
        battleMap = world;
        state = Status.alive;
        // init may run again on the same object; an existing customization system and controller
        // are kept.
        if (customizationSys == null)
        {
            customizationSys = new CustomizationSystem(this);
        }
        if (battleMapEntityController == null)
        {
            battleMapEntityController = GetComponent<BattleMapEntityController>();
        }
        return true;
    }

    public virtual ICommonModel getCommonModel()
    {
        return null;
    }

    public BattleMapEntityController getController()
    {
        return battleMapEntityController;
    }

    public BuildingControllerListeners getListenersInterface()
    {
        // Throws if no BattleMapEntityController was found on init.
        return battleMapEntityController.getListeners();
    }

    public bool isAlive()
    {
        return state == Status.alive;
    }

    #region cells and position
    public Point getCell()
    {
        return cell;
    }

    public virtual void setCell(Point newCell)
    {
        cell = newCell;
    }

    public Point calculateAndGetCollisionPivot()
    {
        ICommonModel model = getCommonModel();
        if (model == null)
        {
            return cell;
        }
        Point totalSize = model.getTotalSize();
        // Centers the collision footprint inside the model's total size with integer division.
        // Total 4x4 with a 2x2 footprint at (10,10) gives (11,11); total 3x3 with 2x2 gives
        // (10,10), since 1/2 is 0.
        return cell + new Point((totalSize.x - cellsCollW) / 2, (totalSize.y - cellsCollH) / 2);
    }

    public virtual Point getCenterCell()
    {
        ICommonModel model = getCommonModel();
        if (model == null)
        {
            return cell;
        }
        Point totalSize = model.getTotalSize();
        // Example: total size 3x3 at cell (10,10) gives (11,11).
        return cell + new Point(totalSize.x / 2, totalSize.y / 2);
    }

    public Vector2 getCenter()
    {
        return center;
    }

    public virtual void updateCenter()
    {
        // The center is cached; getCenter returns the value from the last call, so moving the
        // entity needs updateCenter or updatePosFromCell afterwards.
        center = getPos();
    }

    public virtual void updatePosFromCell(GridSpace gridSpace)
    {
        setPos(cell.gridSpaceToWorldSpace(gridSpace));
        updateCenter();
    }

    public void updateCellFromPos(GridSpace gridSpace)
    {
        // Inverse of updatePosFromCell, but it does not refresh the cached center.
        cell = GridExtensions.worldSpaceToGridSpace(getPos(), gridSpace);
    }

    public float getBoundingRadius()
    {
        return boundingRadius;
    }
    #endregion

    #region life
    public virtual void update(float dt)
    {
    }

    public virtual void render()
    {
    }

    public virtual void resetRegulators()
    {
    }

    protected virtual void takeHitPoints(int val)
    {
        // Hit points are clamped at 0, and a negative value raises them with no cap. This base
        // version never changes state, so the kill notice below needs an override that marks the
        // entity dead.
        hitPoints -= val;
        if (hitPoints < 0)
        {
            hitPoints = 0;
        }
    }

    public virtual void onGameClose()
    {
    }

    public virtual void destroy()
    {
    }
    #endregion

    #region combat
    public virtual TargetingSystem getTargetSys()
    {
        return null;
    }

    public virtual WeaponSystem getWeaponSys()
    {
        return null;
    }

    public virtual SensorMemory getSensorMem()
    {
        return null;
    }

    public override bool handleMessage(Telegram msg)
    {
        switch (msg.msg)
        {
            case MessageType.Msg_TakeHitPoints:
                bool wasAlive = isAlive();
                // extraInfo must be a boxed int, or the cast throws.
                takeHitPoints((int)msg.extraInfo);
                // Only the hit that turns alive into dead notifies the sender; hits on a dead
                // entity, sender 0 or self-damage send nothing.
                if (wasAlive && !isAlive() && msg.sender > 0 && msg.sender != getID())
                {
                    Singleton<MessageDispatcher>.Instance.DispatchMsg(0, getID(), msg.sender, MessageType.Msg_YouKillMe, this);
                }
                return true;
        }
        return base.handleMessage(msg);
    }
    #endregion

    #region customization
    public void setCustomization(string custStr, bool fadeIn)
    {
        if (OnCustomizationChanged != null)
        {
            OnCustomizationChanged(custStr, fadeIn);
        }
    }

    public void setCustommizationBlinkBy(string custStr, float startDelay, float blinkTime, int nTimes)
    {
        if (OnCustomizationBlinkBy != null)
        {
            // Blinks always use visible with alpha from 0 to 1.
            OnCustomizationBlinkBy(custStr, startDelay, blinkTime, nTimes, true, 0f, 1f);
        }
    }

    public void removeAllActionsOfTarget(string custStr)
    {
        if (OnRemoveAllActions != null)
        {
            OnRemoveAllActions(custStr);
        }
    }
    #endregion
}
