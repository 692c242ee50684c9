/*
 * Links one big-map node to its selection GUI and to the main player's attack, scout and base-move
 * systems. The constructor shows the GUI for a selected node and hides its buttons otherwise, and
 * does nothing more when that GUI object is absent. The attack and scout handlers send units or a
 * scouter only after their constraint checks pass.
 */
using UnityEngine;

public class PVEBigMapNodeSelected
{
    private BigMapGraphNode node;

    public PVEBigMapNodeSelected(BigMapGraphNode node)
    {
        this.node = node;
        GameObject obj = GameObject.Find("PVEBigMapNodeSelectedGUI");
        if (obj == null)
        {
            // With no GUI in the scene the node is still stored, so the handlers remain usable.
            return;
        }

        PVEBigMapNodeSelectedGUI gui = obj.GetComponent<PVEBigMapNodeSelectedGUI>();
        if (node.isSelected())
        {
            gui.showInfo(this);
        }
        else
        {
            gui.hideButtons();
        }
    }

    public BigMapGraphNode getNnode()
    {
        return node;
    }

    public void attackHandler()
    {
        AvaliableUnitsForAttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();
        if (new ActionConstraints().checkSendAttackMoveConstraints(node.getBigMapNodeInfo(), attackSys))
        {
            attackSys.sendUnitsTo(node.getNodeID());
        }
    }

    public void scoutHandler()
    {
        AvaliableUnitsForScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys();
        if (new ActionConstraints().checkSendScoutMoveConstraints(node.getBigMapNodeInfo(), scoutSys))
        {
            scoutSys.sendScouterTo(node.getBigMapNodeInfo().cell);
        }
    }

    public void moveBaseHandler()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().tryToMove();
    }
}
