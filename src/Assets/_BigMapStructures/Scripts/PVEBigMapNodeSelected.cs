using UnityEngine;

/// <summary>
/// A node of the big map was selected or unselected: its action menu opens over it or closes. The menu's actions
/// send a scout or the army to the node, or move the main player's base to it.
/// </summary>
public class PVEBigMapNodeSelected
{
    private BigMapGraphNode node;

    public PVEBigMapNodeSelected(BigMapGraphNode node)
    {
        this.node = node;
        GameObject obj = GameObject.Find("PVEBigMapNodeSelectedGUI");
        if (obj == null)
        {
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
