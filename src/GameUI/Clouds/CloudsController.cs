/*
 * Slides two cloud halves apart to reveal the scene or together to cover it. openClouds and
 * closeClouds set the start and end local positions and the state, then enable the component.
 * Update lerps both halves by elapsed time over _timeToRemove and, when the right half reaches its
 * end, sets opened or closed and disables itself. Callers poll the state through the are methods.
 */
using UnityEngine;



public class CloudsController : MonoBehaviour {

    private enum State : byte  {opened, opening, closing, closed}
    private State               state;
    
    public Transform            _left;
    public Transform            _right;

    public float                _timeToRemove;
    public float                _limitX;
    public float                _delay;

    private bool                openingForFirstTime;
    private bool                _firstTick;
    private bool                _playInstantly;

    private float               _elapsed = 0f;

    private Vector3             _startPosRight;
    private Vector3             _finalPosRight;
    
    private Vector3             _startPosLeft;
    private Vector3             _finalPosLeft;

    /// <summary>
    /// Starts closed and disabled, so Update runs only after an open or close call enables it.
    /// </summary>
    void Awake()
    {
        openingForFirstTime = true;
        enabled = false;
        state = State.closed;
    }

	void Update () 
	{
        
        float delta = Time.deltaTime;
        
        if (_playInstantly)
        {
            // Elapsed is forced to at least 1 and at least _timeToRemove, so the ratio is at least
            // 1 and Lerp, which clamps, snaps both halves to their ends on the first frame.
            _elapsed = Mathf.Max(1f, _timeToRemove);
        }
        else
        {
            // The first frame after a start uses ratio zero, so no delta from before the call is
            // applied.
            if (_firstTick)
            {
                _elapsed = 0;
                _firstTick = false;
            }
            else
            {
                _elapsed += delta;
            }
        }
        // Ratio example: _timeToRemove 2 and elapsed 0.5 put each half 25% of the way.
        _left.localPosition = Vector3.Lerp(_startPosLeft, _finalPosLeft, _elapsed / _timeToRemove);
        _right.localPosition = Vector3.Lerp(_startPosRight, _finalPosRight, _elapsed / _timeToRemove);

       
        if (state == State.opening)
        {
            // The right half reaches _limitX exactly when the ratio hits 1; opening then
            // deactivates the object, while closing leaves it active so the clouds stay covering.
            if (_right.localPosition.x >= _limitX)
            {
                state = State.opened;
                enabled = false;
                gameObject.SetActive(false);
                if (openingForFirstTime)
                {
                    openingForFirstTime = false;
                    
                }
               
            }
        }
        else if (state == State.closing)
        {
            if (_right.localPosition.x <= 0)
            {
                 state = State.closed;
                enabled = false;
                
            }
        }
    }

    public void openClouds()
    {
       
        _firstTick = true;
        enabled = true;
        // Opening starts both halves at the centre, covering, and moves them to -_limitX and
        // +_limitX.
        _startPosLeft = _startPosRight = Vector3.zero;
        _finalPosLeft = Vector3.left * _limitX;
        _finalPosRight = Vector3.right * _limitX;
        state = State.opening; 
        gameObject.SetActive(true);
    }

    public void closeClouds()
    {
        _firstTick = true;
        enabled = true;
        _finalPosLeft = _finalPosRight = Vector3.zero;
        _startPosLeft = Vector3.left * _limitX;
        _startPosRight = Vector3.right * _limitX;
        state = State.closing;    
        gameObject.SetActive(true);
    }

    public float getTime()
    {
        return _timeToRemove;
    }

    public void setPlayInstantly(bool playInstantly)
    {
        _playInstantly = playInstantly;
        // Instant mode also hides the clouds' visuals recursively, and the next Update snaps them
        // into place.
        SwapVisibilityHelper.setVisibleRecursive(transform, !playInstantly);
    }

    public bool areOpen()
    {
        return state == State.opened;
    }

    public bool areOpening()
    {
        return state == State.opening;
    }

    public bool areClosed()
    {
        return state == State.closed;
    }

    public bool areClosing()
    {
        return state == State.closing;
    }

}
