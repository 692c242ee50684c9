/*
 * Draws a translucent sprite over each hierarchy-grid cell where spawning is blocked, and flashes
 * those sprites red on demand. recreateGrid collects the cells from the map's spawn-protection
 * flags plus the permanent cells added earlier. recreateSpriteRenderers then builds one child
 * sprite per cell, so the grid must be rebuilt before the renderers. After the first spawn the
 * cells turn fully transparent and stay that way until recreateGrid or clear resets the flag. A
 * red flash ends by restoring whichever colour the transparency flag calls for.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnProtectionArea : MonoBehaviour
{
    public Color _normalColor = new Color(1f, 1f, 1f, 0.3f);
    public Color _redColor = new Color(1f, 0f, 0f, 0.5f);
    public float _redTimeSec = 1f;

    private List<Point> _permanentCells = new List<Point>();
    private List<Point> _protectedCells = new List<Point>();
    private List<SpriteRenderer> _renderers = new List<SpriteRenderer>();
    private bool _transparent;

    void Awake()
    {
        enabled = false;
    }

    public void addPermanentProtection(Point hrchCell)
    {
        // Permanent cells survive recreateGrid and are removed only by clear.
        _permanentCells.Add(hrchCell);
    }

    public void recreateGrid(BattleMap battleMap)
    {
        _protectedCells.Clear();
        GridSpace hrchyGs = Constants.BATTLE_MAP_HRCHY_GRID_SPACE;
        for (int y = 0; y < hrchyGs.numRows; y++)
        {
            for (int x = 0; x < hrchyGs.numCols; x++)
            {
                Point cell = new Point(x, y);
                // A cell is protected if the map marks it or it was added as permanent; it is
                // listed once even when both hold.
                if (battleMap.map.isSpawnProtectionArea(cell) || _permanentCells.Contains(cell))
                {
                    _protectedCells.Add(cell);
                }
            }
        }
        // The flag is reset, so the next first spawn hides the cells again; renderers built
        // afterwards start with the normal colour.
        _transparent = false;
    }

    public void recreateSpriteRenderers()
    {
        // The old child objects are destroyed first, so repeated calls do not stack sprites.
        destroyRenderers();
        Sprite cellSprite = Resources.Load<Sprite>(ResourcePaths.hrchyCellRefPath);
        for (int i = 0; i < _protectedCells.Count; i++)
        {
            GameObject cellGO = new GameObject("SpawnProtectionCell");
            cellGO.transform.SetParent(transform, false);
            Vector2 pos = _protectedCells[i].gridSpaceToWorldSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            // Each cell keeps this object's z, so all cells draw at its depth.
            cellGO.transform.position = new Vector3(pos.x, pos.y, transform.position.z);

            SpriteRenderer spRenderer = cellGO.AddComponent<SpriteRenderer>();
            spRenderer.sprite = cellSprite;
            spRenderer.color = _normalColor;
            _renderers.Add(spRenderer);
        }
    }

    public void paintRed(bool red)
    {
        setColor(red ? _redColor : _normalColor);
    }

    /// <summary>
    /// Acts only once, until recreateGrid or clear resets the flag.
    /// </summary>
    public void paintTransparentAfterFirstSpawn()
    {
        if (_transparent)
        {
            return;
        }
        _transparent = true;
        // A pending restore from a red flash is cancelled, and the cells go clear at once.
        StopAllCoroutines();
        setColor(Color.clear);
    }

    public void paintRedIfSpawnInProcArea()
    {
        // Restarting cancels the earlier flash's timer, so repeated calls keep the cells red for
        // _redTimeSec after the last call.
        StopAllCoroutines();
        paintRed(true);
        StartCoroutine(restoreColorAfter(_redTimeSec));
    }

    private IEnumerator restoreColorAfter(float sec)
    {
        yield return new WaitForSeconds(sec);
        // If the first spawn happened during the flash, the cells return to clear rather than to
        // the normal tint.
        setColor(_transparent ? Color.clear : _normalColor);
    }

    private void setColor(Color color)
    {
        for (int i = 0; i < _renderers.Count; i++)
        {
            _renderers[i].color = color;
        }
    }

    public void clear()
    {
        StopAllCoroutines();
        destroyRenderers();
        _protectedCells.Clear();
        // Unlike recreateGrid, clear also drops the permanent cells.
        _permanentCells.Clear();
        _transparent = false;
    }

    private void destroyRenderers()
    {
        for (int i = 0; i < _renderers.Count; i++)
        {
            Destroy(_renderers[i].gameObject);
        }
        _renderers.Clear();
    }
}
