using UnityEngine;

/// <summary>
/// The player's finger (or mouse) on the screen: a touch that ends near where it began is a tap, told with its
/// world position to who listens (TouchOnBattleMapEntity...); one that moves away or a second finger is not.
/// </summary>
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

    public TouchState getState()
    {
        return _state;
    }

    void Update()
    {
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
                    _state = TouchState.NONE;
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
        if (Input.GetMouseButtonUp(0))
        {
            end(Input.mousePosition);
        }
    }

    private void begin(Vector2 screenPos)
    {
        _state = TouchState.TOUCHING;
        _startScreenPos = screenPos;
    }

    private void move(Vector2 screenPos)
    {
        if (_state == TouchState.TOUCHING && Vector2.Distance(_startScreenPos, screenPos) > _maxTapDistance)
        {
            _state = TouchState.DRAGGING;
        }
    }

    private void end(Vector2 screenPos)
    {
        move(screenPos);
        bool tap = _state == TouchState.TOUCHING;
        _state = TouchState.NONE;

        if (tap && OnTap != null)
        {
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
            OnTap(worldPos);
        }
    }
}
