/*
 * Handles taps on the open big map and chooses in priority order: a movement item under the tap,
 * then a graph node, then empty ground. Each new choice first clears the old one through
 * unselectAll, so only one node or movement is tracked at a time. Tapping empty ground asks the
 * main player's base-move system to create a selection node at that spot, which is then held as
 * the selected node.
 */
using System.Collections.Generic;
using UnityEngine;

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
            // Tapping the already selected movement does nothing.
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
            // The node created here becomes the selection, so a later tap elsewhere deselects it
            // like any other node.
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

    public void unselectAll()
    {
        if (_selectedNode != null)
        {
            BigMapGraphNode node = _selectedNode;
            _selectedNode = null;
            node.setSelected(false);
        }
        _selectedMovement = null;

        // Items are also cleared by their own flag, which catches movements selected without going
        // through this class.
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
