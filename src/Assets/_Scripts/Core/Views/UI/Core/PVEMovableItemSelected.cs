/*
 * Routes the selection GUI's buttons for a moving big-map item to actions on that move. The
 * constructor hands itself to the GUI before showing or hiding the buttons. The handlers look up
 * the move's destination node to enter a battle or scout scene, recall or cancel moves, remove the
 * shield, or spend gems to boost the move.
 */
using UnityEngine;

public class PVEMovableItemSelected
{
    private MovableItem item;

    public PVEMovableItemSelected(MovableItem item)
    {
        this.item = item;
        GameObject obj = GameObject.Find("PVEMovableItemSelectedGUI");
        if (obj == null)
        {
            return;
        }

        PVEMovableItemSelectedGUI gui = obj.GetComponent<PVEMovableItemSelectedGUI>();
        // The GUI receives this handler before it shows or hides its buttons, so later button
        // presses can reach it.
        gui.init(this);
        if (item.isSelected())
        {
            gui.showInfo(item);
        }
        else
        {
            gui.hideButtons();
        }
    }

    public MovableItem getItem()
    {
        return item;
    }

    public void onInfoHandler()
    {
        Singleton<BigMap>.Instance.getMoveController().setMoveInfoSelected(item.getMoveInfo().moveID, true);
    }

    public void onEnterBattleHandler()
    {
        // The battle target is the move's destination node, read from its move info.
        BigMapNodeInfo nodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(item.getMoveInfo().nodeDestinationID);
        AvaliableUnitsForAttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();
        if (ActionConstraints.checkOnEnterBattleConstraints(nodeInfo, attackSys))
        {
            Singleton<BigMap>.Instance.setLastVisitedNodeInfo(nodeInfo);
            Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(nodeInfo.ID, EScene.Attack));
        }
    }

    public void onEnterScoutHandler()
    {
        BigMapNodeInfo nodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(item.getMoveInfo().nodeDestinationID);
        AvaliableUnitsForScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys();
        if (ActionConstraints.checkOnEnterScoutConstraints(nodeInfo, scoutSys))
        {
            Singleton<BigMap>.Instance.setLastVisitedNodeInfo(nodeInfo);
            // Scouting a quest-guy node opens its own scene; any other node opens the battle map
            // in scout mode.
            if (nodeInfo.model.isQuestGuy())
            {
                Singleton<SceneManager>.Instance.loadScene(new QuestGuyScene(nodeInfo.ID));
            }
            else
            {
                Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(nodeInfo.ID, EScene.Scout));
            }
        }
    }

    public void removeShield()
    {
        // The shield time is zeroed locally first, then the server is sent the RemoveShield
        // command.
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setShieldCT(0d);
        GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.RemoveShield);
    }

    public void onCallBackHandler()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        AvaliableUnitsSys unitsSys = player.getAttackAvaliableUnitsSys();
        // Recalls go through the attack units system unless the move's type is the scout unit,
        // which uses the scout system instead.
        if (item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT)
        {
            unitsSys = player.getScoutAvaliableUnitsSys();
        }
        unitsSys.sendUnitMoveToMyBase(null, BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.MoveRecall);
    }

    public void onCancelHandler()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().cancelMove();
    }

    public void onBoostHandler()
    {
        BigMapMoveInfo moveInfo = item.getMoveInfo();
        if (Singleton<GUIManager>.Instance.spendGems(moveInfo.getBigMapMoveInfoCost()))
        {
            // Gems are already spent here. Without a position group the boost is only flagged
            // through applyBoostNextFrame instead of being applied now.
            if (moveInfo.posGroup != null)
            {
                moveInfo.posGroup.applyBoost();
            }
            else
            {
                moveInfo.applyBoostNextFrame = true;
            }
        }
    }
}
