/*
 * Lays out this object's children in a row or column, optionally wrapping them into several rows
 * or columns, and sizes its RectTransform to fit. Reposition zeroes the size, measures one element
 * with calculateSize, picks a start point with firstPosition, then places each child in turn.
 * After every _numPerColumns children it calls changeRowPosition, otherwise nextPosition. Both
 * read _sizeObject, _numElements, _indexElements and _setFirstPos, which Reposition sets, so they
 * rely on Reposition having run first. resize works apart from this and sizes the list from where
 * the children already sit.
 */
using UnityEngine;


public class UIList : MonoBehaviour {
	
	public enum ElementsOrder { None, Alphabetical };
	public enum ElementsOrientation { Horizontal, Vertical };
	public enum ElementsPositions { TO_RIGHT, TO_LEFT, CENTERED };
	
	public ElementsOrientation _orientation;
	public ElementsPositions _positions;
	
	public float _spaceBetween;

	public ElementsOrder _order;
	
	[Header("Offsets")]
	public Vector2 _initialOffset;
	public Vector2 _endOffset; // Use to expand the list if needed,

	private float _sizeObject;
	private int _numElements;

	public int _numPerColumns = 1;
	public bool _columsToBot = true;


	private int _indexElements; 

	private bool _setFirstPos;
	


	/// <summary>
	/// Takes the span of the children's local positions and adds one element's size. If X or Y is
	/// nonzero, that axis uses the given value as its span instead. With no children it returns at
	/// once.
	/// </summary>
	public void resize(float X = 0, float Y = 0) {

		if (transform.childCount <= 0) return;

		float minX = float.MaxValue;
		float maxX = float.MinValue;
		
		float minY = float.MaxValue;
		float maxY = float.MinValue;
		
		Vector3 position;

		foreach (Transform child in transform) {

			position = child.localPosition;
			
			if (position.y < minY) {
				minY = position.y;
			}
			if (position.y > maxY) {
				maxY = position.y;
			}
			
			if (position.x < minX) {
				minX = position.x;
			}
			if (position.x > maxX) {
				maxX = position.x;
			}
		}

		// The first child's sizeDelta stands for every element's size.
		Vector3 size = position = transform.GetChild(0).GetComponent<RectTransform>().sizeDelta;

		if (X != 0) {
			minX = size.x;
			maxX = X;
		}

		if (Y != 0) {
			minY = size.y;
			maxY = Y;
		}

		// Example: children at x 0 and 200 with width 100 give 100 + 200 - 0 = 300 plus offsets.
		// With X = 300, the width is 100 + 300 - 100 = 300 plus offsets.
		GetComponent<RectTransform>().sizeDelta = _initialOffset + new Vector2(size.x + maxX - minX, size.y + maxY - minY ) + _endOffset;
	}

	public void Reposition(bool setFirstPos = true) {

		GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);

		// Must run before firstPosition and the loop, since every step uses the _sizeObject it
		// sets.
		calculateSize ();
		
		_setFirstPos = setFirstPos;
		
		// With setFirstPos false, alignment is ignored and the first child sits at _initialOffset.
		Vector2 position = _setFirstPos ? 
			firstPosition(transform.childCount): _initialOffset;
		
		_numElements = transform.childCount;
		_indexElements = 0;
		
		foreach (Transform element in transform) {
			
			element.localPosition = position;
			_indexElements ++;

			// With _numPerColumns = 3, the 3rd and 6th children trigger a wrap. With 1, no wrap
			// ever happens.
			if(_numPerColumns > 1 && _indexElements % _numPerColumns == 0) {
				position = changeRowPosition(position);
			} else {
				position = nextPosition(position);
			}
		}
	}

	/// <summary>
	/// Start point relative to _initialOffset. CENTERED shifts back by half the total span: 3
	/// elements of size 100 with spacing 10 give -0.5 * 2 * 110 = -110, so the children land at
	/// -110, 0 and 110.
	/// </summary>
	private Vector2 firstPosition(int numElements) {
		
		Vector2 position = Vector2.zero;
		
		if (_orientation == ElementsOrientation.Horizontal) {
			
			if (_positions == ElementsPositions.TO_RIGHT) {
				position += Vector2.right * _sizeObject / 2.0f;
			}
			else if (_positions == ElementsPositions.TO_LEFT) {
				position -= Vector2.right * _sizeObject / 2.0f;
			}
			else if (_positions == ElementsPositions.CENTERED) {
				if (numElements > 1) {
					position -= Vector2.right /2.0f * (numElements - 1) * (_sizeObject + _spaceBetween);
					
				}
			}
		} else {
			
			// In vertical mode, TO_RIGHT runs downward (negative y) and TO_LEFT runs upward.
			if (_positions == ElementsPositions.TO_RIGHT) {
				position -= Vector2.up * _sizeObject / 2.0f ;
			}
			else if (_positions == ElementsPositions.TO_LEFT) {
				position += Vector2.up * _sizeObject / 2.0f ;
			}
			else if (_positions == ElementsPositions.CENTERED) {
					position += Vector2.up / 2.0f * (numElements - 1) * (_sizeObject + _spaceBetween);
			}
		}
		
		return _initialOffset + position;
	}
	
	/// <summary>
	/// Steps by one element plus spacing, in the same direction that firstPosition's offset
	/// assumes. CENTERED runs right when horizontal and down when vertical.
	/// </summary>
	private Vector2 nextPosition(Vector2 position) {
		
		if (_orientation == ElementsOrientation.Horizontal) {

			if (_positions == ElementsPositions.TO_RIGHT) {
				position += Vector2.right * (_sizeObject + _spaceBetween);
			}
			else if (_positions == ElementsPositions.TO_LEFT) {
				position -= Vector2.right * (_sizeObject + _spaceBetween);
			}
			else if (_positions == ElementsPositions.CENTERED) {
				position += Vector2.right * (_sizeObject + _spaceBetween);
			}
			
		} else {

			if (_positions == ElementsPositions.TO_RIGHT) {
				position -= Vector2.up * (_sizeObject + _spaceBetween);
			}
			else if (_positions == ElementsPositions.TO_LEFT) {
				position += Vector2.up * (_sizeObject + _spaceBetween);
			}
			else if (_positions == ElementsPositions.CENTERED) {
				position -= Vector2.up * (_sizeObject + _spaceBetween);
			}
		}
		
		return position;
	}

	/// <summary>
	/// Goes back to the start point and moves sideways by (size + spacing) times the whole row
	/// number. For example, _indexElements = 6 with _numPerColumns = 3 gives 2 steps. The step uses
	/// _sizeObject, which is measured along the main axis.
	/// </summary>
	public Vector2 changeRowPosition(Vector2 position) {
		position = _setFirstPos ? 
			firstPosition(_numElements): _initialOffset;

		if(_orientation == ElementsOrientation.Horizontal) {

			Vector2 newPosition = Vector2.up * (_sizeObject + _spaceBetween) * (_indexElements / _numPerColumns);

			// When _columsToBot is true, horizontal lists wrap downward and vertical lists wrap
			// rightward.
			if(_columsToBot) {
				position = position - newPosition;
			} else {
				position = position + newPosition;
			}

		} else {

			Vector2 newPosition = Vector2.right * (_sizeObject + _spaceBetween) * (_indexElements / _numPerColumns);

			if(_columsToBot) {
				position = position + newPosition;
			} else {
				position = position - newPosition;
			}

		}
		return position;
	}

	/// <summary>
	/// Sets _sizeObject from the first child. It uses the RectTransform width or height, or else
	/// the sprite's pixel size divided by 100. With no children, the old value is kept.
	/// </summary>
	private void calculateSize() {
		
		if (transform.childCount<=0) return;
		
		switch (_orientation)
		{
			case ElementsOrientation.Horizontal:
			
				RectTransform r = transform.GetChild(0).GetComponent<RectTransform>();

				if(r != null) {
					_sizeObject = r.rect.width;
				}
				else {
					_sizeObject = transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.width/100.0f;
				}

				// Only in horizontal mode does an infinite or NaN width fall back to the widest
				// child.
				if (float.IsInfinity(_sizeObject) || float.IsNaN(_sizeObject)) {

					_sizeObject = 0.0f;

					RectTransform element_r;

					foreach (Transform element in transform) {
						element_r = element.GetComponent<RectTransform>();
						
						if(element_r != null) {
							_sizeObject = Mathf.Max(element_r.rect.width, _sizeObject);
						}
						else {
							_sizeObject = Mathf.Max(_sizeObject, element.GetComponent<SpriteRenderer>().sprite.rect.width/100.0f);
						}
					}
				}
				break;
		
			case ElementsOrientation.Vertical:
				
				r = transform.GetChild(0).GetComponent<RectTransform>();
				
				if(r != null) {
					_sizeObject = r.rect.height;
				}
				else {
					_sizeObject = transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.height/100.0f;
				}

				break;
		}
	}

	/// <summary>
	/// Takes effect on the next Reposition.
	/// </summary>
	public void setNumPerColumns(int col)
	{
		_numPerColumns = col;
	}

	public void setSpaceBetweenElements(float spaceBetween)
	{
		_spaceBetween = spaceBetween;
	}
}
