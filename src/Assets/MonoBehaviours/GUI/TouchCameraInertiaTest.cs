/*
 * Each frame, Update picks one mode in priority order. A scripted transition comes first, then
 * two-finger zoom or a building move, both of which cancel drag and inertia. Next comes a
 * one-finger or mouse drag, and last an inertial slide that decays after release. A drag moves the
 * camera by the world-space difference between the previous and current pointer positions, so the
 * grabbed point stays under the finger, and it records that delta per second as the slide
 * velocity. Callers can jump at once with moveCameraToPosition, or start a timed, optionally
 * delayed, linear move with transitionMoveToPosIn, which ignores input until it ends.
 */
using UnityEngine;

// The main camera: one finger (or the mouse) drags it, unless it moves a building; two fingers zoom.
public class TouchCameraInertiaTest : MonoBehaviour
{
    // how fast the slide after a drag stops
    public float _inertiaDamping = 5f;
    /// <summary>
    /// Bounds for the orthographic size; a smaller size shows less of the map.
    /// </summary>
    public float _minZoom = 2f;
    public float _maxZoom = 8f;

    private Camera _camera;
    private bool _zoomEnabled = true;

    private bool _dragging;
    private Vector2 _lastScreenPos;
    private Vector2 _velocity;

    private bool _inTransition;
    private Vector2 _transitionFrom;
    private Vector2 _transitionTo;
    private float _transitionSec;
    private float _transitionElapsed;
    private float _transitionDelay;

    void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    void Update()
    {
        float dt = Time.deltaTime;

        if (_inTransition)
        {
            updateTransition(dt);
            // All input is ignored while a transition runs.
            return;
        }

        // The building-move state comes from TouchController, which moves the building itself; the
        // camera stays still meanwhile.
        if (Input.touchCount == 2 || Singleton<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_BUILDING)
        {
            _dragging = false;
            _velocity = Vector2.zero;
            if (_zoomEnabled && Input.touchCount == 2)
            {
                zoom(Input.GetTouch(0), Input.GetTouch(1));
            }
            return;
        }

        bool pressed = Input.touchCount == 1 || Input.GetMouseButton(0);
        if (pressed)
        {
            Vector2 screenPos = Input.touchCount == 1 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            // The first pressed frame only stores the position, so the camera does not jump at the
            // start of a drag.
            if (_dragging)
            {
                // Previous minus current: dragging the finger right moves the camera left, so the
                // map follows the finger.
                Vector2 delta = screenToWorld(_lastScreenPos) - screenToWorld(screenPos);
                moveBy(delta);
                // Velocity is in world units per second; a zero dt gives no velocity instead of a
                // division by zero.
                _velocity = dt > 0f ? delta / dt : Vector2.zero;
            }
            _dragging = true;
            _lastScreenPos = screenPos;
            return;
        }

        _dragging = false;
        // The slide stops once speed falls below 0.01 units per second (squared 0.0001).
        if (_velocity.sqrMagnitude > 0.0001f)
        {
            moveBy(_velocity * dt);
            // Each frame scales the velocity by 1 - damping * dt, for example 1 - 5 * 0.02 = 0.9;
            // the clamp at zero stops a long frame from reversing the slide.
            _velocity *= Mathf.Max(0f, 1f - _inertiaDamping * dt);
        }
        else
        {
            _velocity = Vector2.zero;
        }
    }

    private void zoom(Touch touch0, Touch touch1)
    {
        Vector2 prev0 = touch0.position - touch0.deltaPosition;
        Vector2 prev1 = touch1.position - touch1.deltaPosition;
        float prevDistance = Vector2.Distance(prev0, prev1);
        float distance = Vector2.Distance(touch0.position, touch1.position);
        // Guards the division below when both fingers are on the same point.
        if (prevDistance <= 0f || distance <= 0f)
        {
            return;
        }
        // The size scales by old over new finger distance: spreading from 100 to 200 pixels turns
        // size 6 into 3 (zoom in), which is then clamped to the range.
        _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize * prevDistance / distance, _minZoom, _maxZoom);
    }

    private Vector2 screenToWorld(Vector2 screenPos)
    {
        // For an orthographic camera the depth does not change x and y, so 0 is enough.
        return _camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
    }

    private void moveBy(Vector2 delta)
    {
        Vector3 pos = transform.position;
        transform.position = new Vector3(pos.x + delta.x, pos.y + delta.y, pos.z);
    }

    private void updateTransition(float dt)
    {
        if (_transitionDelay > 0f)
        {
            // The delay counts down before the move starts; time left over past zero is not
            // carried into the lerp.
            _transitionDelay -= dt;
            return;
        }

        _transitionElapsed += dt;
        // A duration of zero or less reaches the target in the first frame after the delay.
        float perc = _transitionSec > 0f ? Mathf.Clamp01(_transitionElapsed / _transitionSec) : 1f;
        setPosition(Vector2.Lerp(_transitionFrom, _transitionTo, perc));
        if (perc >= 1f)
        {
            _inTransition = false;
        }
    }

    private void setPosition(Vector2 pos)
    {
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }

    public void moveCameraToPosition(Vector2 pos, bool stopMoving = false)
    {
        // Without stopMoving, a running transition keeps lerping on the next frame and overrides
        // this jump, and any inertia keeps sliding.
        if (stopMoving)
        {
            _inTransition = false;
            _dragging = false;
            _velocity = Vector2.zero;
        }
        setPosition(pos);
    }

    public void transitionMoveToPosIn(Vector2 pos, float sec, float delay = 0f)
    {
        // Starts from the current position, so a call made during another transition carries on
        // from where the camera is.
        _transitionFrom = transform.position;
        _transitionTo = pos;
        _transitionSec = sec;
        _transitionElapsed = 0f;
        _transitionDelay = delay;
        _inTransition = true;
        _dragging = false;
        _velocity = Vector2.zero;
    }

    public void setZoomEnabled(bool zoomEnabled)
    {
        _zoomEnabled = zoomEnabled;
    }
}
