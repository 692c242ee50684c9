using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tap on the open big map selects the march under the finger (the main player's first) or else the node on the
/// tapped cell, and unselects the one selected before; a tap where there is neither selects the cell as the place to
/// move the main player's base to.
/// </summary>
public class TouchOnBigMap : TouchOnTapListener
{
    private BigMapGraphNode _selectedNode;
    private MovableItem _selectedMovement;

    protected override void onTap(Vector2 worldPos)
    {
        SceneManager sceneManager = Singleton<SceneManager>.Instance;
        BigMap bigMap = Singleton<BigMap>.Instance;
        if (sceneManager.isLoadingScene() || !sceneManager.isBigMapScene() || !bigMap.bigMapOpen)
        {
            return;
        }

        MovableItem movement = bigMap.getMovementAt(worldPos);
        if (movement != null)
        {
            if (movement != _selectedMovement)
            {
                unselectAll();
                setMovementSelected(movement, true);
            }
            return;
        }

        BigMapGraphNode node = bigMap.getNodeAt(worldPos);
        if (node == null)
        {
            unselectAll();
            _selectedNode = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().createMoveBaseSelectionNode(worldPos);
        }
        else if (node != _selectedNode)
        {
            unselectAll();
            setNodeSelected(node);
        }
    }

    private void setNodeSelected(BigMapGraphNode node)
    {
        _selectedNode = node;
        node.setSelected(true);
    }

    /// <summary>
    /// Selects (or unselects) the march: its menu opens over it and the camera follows it.
    /// </summary>
    public void setMovementSelected(MovableItem item, bool selected = true)
    {
        if (selected)
        {
            _selectedMovement = item;
        }
        else if (_selectedMovement == item)
        {
            _selectedMovement = null;
        }
        item.setSelected(selected);
    }

    /// <summary>
    /// No node and no march of the big map stays selected.
    /// </summary>
    public void unselectAll()
    {
        if (_selectedNode != null)
        {
            BigMapGraphNode node = _selectedNode;
            _selectedNode = null;
            node.setSelected(false);
        }
        _selectedMovement = null;

        IList<MovableItem> items = Singleton<BigMap>.Instance.getMovableItems();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].isSelected())
            {
                items[i].setSelected(false);
            }
        }
    }
}
