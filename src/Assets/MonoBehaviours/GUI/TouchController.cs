/*
 * Runs a small state machine over a single touch, or over the left mouse button when no touch is
 * present. The state is NONE until a press and TOUCHING while the pointer stays within the tap
 * distance; it becomes DRAGGING or MOVING_BUILDING once the pointer strays. At the press it asks
 * BuildingManager for a building to move, moves it while the state holds and hands it back for
 * dropping on release. A release still in TOUCHING raises OnTap with the world position. The
 * camera script reads the state so it does not pan while a building moves.
 */
using UnityEngine;

// A touch that ends near where it began is a tap; in the village one that starts on the selected building moves it.
public class TouchController : Singleton<TouchController>
{
    public enum TouchState
    {
        NONE,
        TOUCHING,
        DRAGGING,
        MOVING_BUILDING
    }

    public delegate void Tap(Vector2 worldPos);

    public event Tap OnTap;

    // pixels a finger can move while touching and still make a tap
    public float _maxTapDistance = 20f;

    private TouchState _state = TouchState.NONE;
    private Vector2 _startScreenPos;
    private BattleMapGameEntity _movingEntity;
    // the finger's cell less the cell of the building it moves
    private Point _grabCell;

    public TouchState getState()
    {
        return _state;
    }

    void Update()
    {
        // A second finger turns a possible tap into a drag, so lifting the fingers never fires
        // OnTap; a building already being moved keeps its state.
        if (Input.touchCount > 1)
        {
            if (_state == TouchState.TOUCHING)
            {
                _state = TouchState.DRAGGING;
            }
            return;
        }

        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    begin(touch.position);
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    move(touch.position);
                    break;
                case TouchPhase.Ended:
                    end(touch.position);
                    break;
                case TouchPhase.Canceled:
                    // A cancelled touch releases the building without a tap.
                    release();
                    break;
            }
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            begin(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            move(Input.mousePosition);
        }
        // Not chained with else: a press and release in the same frame still run begin and then
        // end, which counts as a tap.
        if (Input.GetMouseButtonUp(0))
        {
            end(Input.mousePosition);
        }
    }

    private void begin(Vector2 screenPos)
    {
        _state = TouchState.TOUCHING;
        _startScreenPos = screenPos;
        Point cell = cellAt(screenPos);
        // Returns null unless the press lands on the selected building in the village, so most
        // presses only start a drag.
        _movingEntity = Singleton<BuildingManager>.Instance.grabEntityToMove(cell);
        if (_movingEntity != null)
        {
            // The offset stops the building from jumping: grabbing a 3x3 building by its middle
            // cell gives (1,1), which keeps its corner one cell left of and below the finger.
            _grabCell = cell - _movingEntity.cell;
        }
    }

    private void move(Vector2 screenPos)
    {
        if (_state == TouchState.TOUCHING && Vector2.Distance(_startScreenPos, screenPos) > _maxTapDistance)
        {
            // Decided once, when the pointer first leaves the tap radius.
            _state = _movingEntity != null ? TouchState.MOVING_BUILDING : TouchState.DRAGGING;
        }
        if (_state == TouchState.MOVING_BUILDING)
        {
            Singleton<BuildingManager>.Instance.moveEntity(_movingEntity, cellAt(screenPos) - _grabCell);
        }
    }

    private Point cellAt(Vector2 screenPos)
    {
        Vector2 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
        return worldPos.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
    }

    private void end(Vector2 screenPos)
    {
        // Runs move first, so a release far from the start is not taken for a tap.
        move(screenPos);
        bool tap = _state == TouchState.TOUCHING;
        release();

        if (tap && OnTap != null)
        {
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
            OnTap(worldPos);
        }
    }

    private void release()
    {
        // The drop happens only if the building actually moved; a tap on the selected building
        // leaves it alone.
        bool moving = _state == TouchState.MOVING_BUILDING;
        _state = TouchState.NONE;
        if (moving)
        {
            Singleton<BuildingManager>.Instance.dropEntity(_movingEntity);
        }
        _movingEntity = null;
    }
}
