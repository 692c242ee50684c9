/*
 * Sends the main player's army as a registered big-map move from the player's own cell to the last
 * visited node. It sets the player's mana to the given amount as both current and maximum, then
 * loads the target battle map in attack mode. The origin map id passed to goTo is kept so that
 * comeFrom can later reload that map in village mode. comeFrom relies on goTo having run first;
 * before that the stored id is null.
 */
using UnityEngine;

public class BattleMapScenesFlow
{
    private string _comeFromBattleMapID;

    public void goTo(string battleMapID, string comeFromBattleMapID, UnitInfoController units, int mana)
    {
        _comeFromBattleMapID = comeFromBattleMapID;

        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        string playerID = mainPlayer.getPlayerInfo().getPlayerID();
        Point playerCell = mainPlayer.getPlayerInfo().getMapCell();
        Point battleMapCell = Singleton<BigMap>.Instance.getLastVisitedNodeInfo().cell;

        // Arrival time is the current time, plus the BIG_MAP_MOVE_WAIT_SEC global value, plus the
        // travel time between the player's cell and the node's cell. The player's id is passed
        // both as the mover and as the second owner-style argument.
        BigMapUnitMoveInfo attackMove = Singleton<BigMap>.Instance.getMoveController().createAndRegisterUnitMove(AdminID.getNextValidID(),
                                        TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY,
                                        mainPlayer.getPlayerInfo().getPlayerName(),
                                        playerID,
                                        playerID,
                                        battleMapID,
                                        playerCell,
                                        battleMapCell,
                                        BigMapMoveInfo.Action.SendInmediate,
                                        BigMapMoveInfo.Action.WaitThenReturn,
                                        SingletonEntity<GlobalTimePlanner>.Instance.nowSec() +
                                        BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue +
                                        BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, playerCell, battleMapCell),
                                        units,
                                        true,
                                        null);
        mainPlayer.getAttackAvaliableUnitsSys().sendUnitsMoveInfo(attackMove);

        // Current and maximum are both set to the same number, so the battle starts with a full
        // pool; for example, mana 50 gives 50 of 50.
        mainPlayer.getResourceM().setCurrentValue(EResource.MANA, mana);
        mainPlayer.getResourceM().setMaxValue(EResource.MANA, mana);

        Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(battleMapID, EScene.Attack));
    }

    public void comeFrom()
    {
        // Uses the origin id saved by the last goTo call.
        Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(_comeFromBattleMapID, EScene.Village));
    }
}
