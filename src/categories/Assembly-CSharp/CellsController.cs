/*
 * Draws the tinted footprint cells under a building on the battle map, driven by the entity's
 * can-build notifications. initListeners must run first: it finds the parent
 * BattleMapEntityController and registers canBuildListener. That listener creates cells through
 * CellsFactory when none are held and otherwise only repositions them. Cells go back to the
 * building-cell pool in resetColor, which also runs on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class CellsController : MonoBehaviour
{
	private List<SpriteRenderer> _spriteRenderers;
	private Transform pivot;
	BattleMapEntityController battleMapEntityController;
	public Color debugColor;
	
	
	void Awake ()
	{
		// Turns off the component's Unity update callbacks; the class works only through the
		// registered listener and direct calls.
		this.enabled = false;
		this.useGUILayout = false;
	}
	
	public void initListeners ()
	{
		battleMapEntityController = GetComponentInParent<BattleMapEntityController> ();
		battleMapEntityController.getListeners ().addCanBuildListener (canBuildListener, 1);
	}
	
	private bool canBuildListener (bool canBuild)
	{
		
		if (_spriteRenderers == null || _spriteRenderers.Count == 0) {
			loadCells ();
		} else {
			CellsFactory.updateCellPos (battleMapEntityController.getBattleMapGameEntity (), this, _spriteRenderers);
		}
		// Red whenever building is not allowed, green only while a building is being moved.
		// Otherwise the cells go back to the pool, so the next notification creates them again.
		if (!canBuild) {
			setColor (canBuild);
		} else {
			if (Singleton<TouchController>.Instance.getState () == TouchController.TouchState.MOVING_BUILDING) {
				setColor (canBuild);
			} else {
				resetColor ();
			}
		}
		return true;
	}
	
	public void setColor (bool canBuild)
	{
		if (canBuild) {
			Color greenColor = new Color (0.3f, .7f, 0.3f);
			changeColorCells (greenColor);
		} else {
			Color redColor = new Color (.7f, 0.3f, 0.3f);
			changeColorCells (redColor);
		}
	}

	public void resetColor ()
	{
		if (_spriteRenderers != null && _spriteRenderers.Count > 0) {
			// Restores debugColor before freeing, so pooled cells are not handed out still tinted.
			if (_spriteRenderers [0].color != debugColor) {
				changeColorCells (debugColor);
			}
			for (int i = _spriteRenderers.Count - 1; i >= 0; --i) {
				PoolSystem.buildingCellPrefabPool.free (_spriteRenderers [i].gameObject);
			}
			_spriteRenderers.Clear ();
		}
	}

	public void addCellSpriteRenderer (SpriteRenderer spRenderer)
	{
		if (_spriteRenderers == null) {
			_spriteRenderers = new List<SpriteRenderer> ();
		}
		_spriteRenderers.Add (spRenderer);
	}

	public void changeColorCells (Color color)
	{
		// Expects _spriteRenderers to be non-null, which holds only after a cell has been added.
		for (int i = 0; i < _spriteRenderers.Count; i++) {
			_spriteRenderers [i].color = color;
		}
	}

	public void changeLayerCells (string layer)
	{
	}
	
	public void setPivot (Transform pivot)
	{
		this.pivot = pivot;
	}
	
	public Vector2 getPivotPos ()
	{
		return pivot.position;
	}
	
	private void loadCells ()
	{
		CellsFactory.createCells (battleMapEntityController.getBattleMapGameEntity (), this);
	}

	void OnDestroy ()
	{
		resetColor ();
	}
}
