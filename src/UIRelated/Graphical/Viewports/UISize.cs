/*
 * Sizes this object's RectTransform to the bounding box of its children's local positions, plus
 * _addition. resize resets the min and max fields, checkChildSize widens them over every child
 * (recursively when _deepCheck is set), and the span is written as sizeDelta. A nonzero sizeX or
 * sizeY replaces the measured span on that axis. Runs from Awake, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UISize : MonoBehaviour
{
	public bool _executeOnAwake;
	public bool _deepCheck;

	private Vector3 _auxVector3;
	public Vector2 _addition = Vector3.zero;

	private float minPosX = float.MaxValue;
	private float maxPosX = float.MinValue;
	private float minPosY = float.MaxValue;
	private float maxPosY = float.MinValue;


	void Awake () {
        resize();
	}

	public void resize (float sizeX=0, float sizeY=0) {
		minPosX = minPosY = float.MaxValue;
		maxPosX = maxPosY = float.MinValue;
        checkChildSize(transform);
		// With no children, min stays above max, so the span is set to 0.
		if (minPosX > maxPosX) { minPosX = maxPosX = 0; }
		if (minPosY > maxPosY) { minPosY = maxPosY = 0; }

		Vector3 aux = _auxVector3 = Vector3.zero;

        if (sizeX != 0) {
			minPosX = aux.x;
			maxPosX = sizeX;
		}
		if (sizeY != 0) {
			minPosY = aux.y;
			maxPosY = sizeY;
		}
		// aux is zero, so each axis is max minus min. Example: children at x -50 and 30 give a
		// width of 80 before _addition is added.
		GetComponent<RectTransform>().sizeDelta = new Vector2(aux.x+maxPosX-minPosX,aux.y+maxPosY-minPosY);
		GetComponent<RectTransform>().sizeDelta+=_addition;
	}

	public void checkChildSize(Transform parent){
		foreach (Transform child in parent) {
			_auxVector3 = child.localPosition;
			if(_auxVector3.y < minPosY){
				minPosY = _auxVector3.y;
			}
			if(_auxVector3.y > maxPosY){
				maxPosY = _auxVector3.y;
			}

			if(_auxVector3.x < minPosX){
				minPosX = _auxVector3.x;
			}
			if(_auxVector3.x > maxPosX){
				maxPosX = _auxVector3.x;
			}
			if(_deepCheck){
				checkChildSize(child);
			}
		}
	}
}
