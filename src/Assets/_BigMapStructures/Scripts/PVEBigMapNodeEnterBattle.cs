/*
 * Handles entering battle at one big-map node. Constructing it at once shows the named GUI at the
 * node position. The handler hides that GUI, checks the enter-battle constraints against the main
 * player's attack units, then records the node as last visited and loads an attack battle scene
 * for it.
 */
using UnityEngine;

public class PVEBigMapNodeEnterBattle
{
    private BigMapGraphNode node;

    public PVEBigMapNodeEnterBattle(BigMapGraphNode node)
    {
        this.node = node;
        GameObject.Find("PVEBigMapNodeEnterBattleGUI").GetComponent<PVEBigMapNodeEnterBattleGUI>().showInfo(this, node.getPos());
    }

    public void onEnterBattleHandler()
    {
        GameObject.Find("PVEBigMapNodeEnterBattleGUI").GetComponent<PVEBigMapNodeEnterBattleGUI>().hide();

        BigMapNodeInfo nodeInfo = node.getBigMapNodeInfo();
        AvaliableUnitsForAttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();
        if (ActionConstraints.checkOnEnterBattleConstraints(nodeInfo, attackSys))
        {
            Singleton<BigMap>.Instance.setLastVisitedNodeInfo(nodeInfo);
            Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(nodeInfo.ID, EScene.Attack));
        }
    }
}
