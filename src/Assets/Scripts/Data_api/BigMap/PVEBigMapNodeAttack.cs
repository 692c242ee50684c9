/*
 * Drives the PVE attack panel for one big map node. The constructor stores the node and opens the
 * panel named PVEBigMapNodeAttackGUI with this object. Sending units routes the main player's
 * available attack units to that node and hides the panel.
 */
using UnityEngine;

public class PVEBigMapNodeAttack {
    private const string PVEBigMapNodeAttackGUI = "PVEBigMapNodeAttackGUI";
    public delegate void SelectAll();
    public delegate void SelectChanged(int indx, bool sel);
    public delegate void SendUnits();
    public event SelectAll OnSelectAll;
    public event SelectAll OnUnselectAll;

    public event SelectChanged OnSelectChanged;
    private BigMapGraphNode node;

    /// <summary>
    /// A scene object with that exact name must exist. OnSelectAll and OnSelectChanged are cleared
    /// before showInfo, so handlers that the panel adds there stay in place. OnUnselectAll is not
    /// cleared.
    /// </summary>
    public PVEBigMapNodeAttack(BigMapGraphNode node) {
        this.node = node;
        populateUnitsPacksInMainPlayerBase();
        PVEBigMapNodeAttackGUI gui = GameObject.Find(PVEBigMapNodeAttack.PVEBigMapNodeAttackGUI).GetComponent<PVEBigMapNodeAttackGUI>();
        OnSelectAll = null;
        OnSelectChanged = null;
        gui.showInfo(this);
    }

    private void populateUnitsPacksInMainPlayerBase() {
    }

    /// <summary>
    /// The target is the stored node's ID. The panel is looked up by name again and hidden after
    /// the units are sent.
    /// </summary>
    public void sendUnitsHandler() {
        string toNodeID = node.getNodeID();
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        AvaliableUnitsForAttackSys availAttSys = player.getAttackAvaliableUnitsSys();
        availAttSys.sendUnitsTo(toNodeID);
        PVEBigMapNodeAttackGUI gui = GameObject.Find(PVEBigMapNodeAttack.PVEBigMapNodeAttackGUI).GetComponent<PVEBigMapNodeAttackGUI>();
        gui.hide();
    }

    public void onSelectAllHandler() {
    }

    public void onUnselectAllHandler() {
    }

    public void onSelectHandler(int indx) {
    }

    public void onSelectHandler(string indx) {
    }

    public BigMapGraphNode getNnode() {
        return node;
    }

    public BigMapUnitMoveInfo getUnitsInMainPlayerBase() {
        return null;
    }
}
