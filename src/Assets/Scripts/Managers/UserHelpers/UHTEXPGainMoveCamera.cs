/*
 * Reports a state change to the user-helper state machine whenever the main camera has moved in x
 * or y since the previous check, caching the camera transform on first use.
 */
using UnityEngine;

public class UHTEXPGainMoveCamera : UserHelperTransition
{
    Vector3 _lastCameraPos;

    Transform _cameraTransform;
	public UHTEXPGainMoveCamera(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

    public override bool checkChangeState()
    {
        if (_cameraTransform == null )
        {
            _cameraTransform = Camera.main.transform;
            _lastCameraPos = _cameraTransform.position;
        }


        // Only x and y are compared, so motion along z alone never counts; saving the new position
        // makes each move report true once and later calls return false until the camera moves
        // again.
        if (_cameraTransform.position.x != _lastCameraPos.x
            || _cameraTransform.position.y != _lastCameraPos.y )
        {
            _lastCameraPos = _cameraTransform.position;
            return true;
        }
        else
        {
            return false;
        }

    }
}
