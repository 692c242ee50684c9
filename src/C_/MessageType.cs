using UnityEngine;

public enum MessageType
{
    Msg_Blank, //dummy message (default)
    Msg_PathReady, //a path is ready
    Msg_DijkstraPathReady, //dijkstra path ready
    Msg_NoPathAvailable, //no path available
    Msg_NoDijkstraPathAvailable, //dijkstra no path available
    Msg_SearchLimitExceed, //search limit exceeded
    Msg_DijkstraSearchLimitExceed, //dijkstra search limit exceeded
    Msg_TakeHitPoints,
    Msg_YouKillMe,
    Msg_IAttackYou,
    Msg_GoalQueueEmpty,
    Msg_OpenSesame,
    Msg_GunshotSound,
    Msg_UnitRemoved,
    Msg_BuildingRemoved,
    Msg_BuildingUpgradeTimeFinished,

    //Build Game
    Msg_EntityDetected,
    Msg_EntityNotDetected,
    Msg_UnReachableEntityListUpdated,
    Msg_EntityLeftAttacking,
    Msg_EntityMoved,
    Msg_EntityFinish,
    Msg_WorkOnEntity,
    Msg_DefenceArmyMoved,
    Msg_DefenceWallMoved,
    Msg_WallDestroyed,   
    Msg_wallObstructingMyPath,

    //Battle Game Arena
    Msg_SendDefenseArmyToTarget,
    Msg_DefenseArmyGiveMeTargetToAttack,
    Msg_AssociateWithDefenseArmy,
	Msg_UnitArrivedAtBuilding,
    Msg_UnitArrivedAtArmyCamp,
    Msg_AssociateWithAnyArmyCamp,

    //Battle Game TPS
    Msg_TPSPointOccupied,
    //Message for when a unit gets selected for controling in the game.
    Msg_SelectSquad,
    //Message for when a unit gets deselected for controling in the game.
    Msg_UnselectSquad,
    Msg_SelectUnit,
    Msg_UnselectUnit,
    Msg_ActivateAbility,
    Msg_ThrowArrows,
    Msg_VolleyFinish,
    //Effects
    Msg_AddHitPoints,
    Msg_MakeBuildingUndetectable,
    Msg_MakeBuildingDetectable,
    Msg_PathHasBeenCancelled,
    Msg_WallDestroyedHasLowDensity,
    Msg_AffectedByABTrigger,
    Msg_AffectedByMoveToAreaTrigger,
    Msg_TriggerEffectCompleted,
    Msg_ShowDamageFloatingNumber,
    Msg_Sleep,
    Msg_IFallSleep,
    Msg_StartRage,
    Msg_EndRage,
    Msg_TransformTo,
    Msg_LevelUp,
    Msg_IveBeenTransformed,
    Msg_ReverseTransform,
    Msg_DestroyEntity,
    Msg_CreateTrapBomb,
    // Messages for quest guy
    Msg_BMNodeShieldFinish,
    Msg_BMNodeFireFinish,
    Msg_BMNodeDeadFinish,
    Msg_BMNodeOnlineFinish,
    Msg_BMNodeUnderAttackFinish,
    Msg_NextQuestAvaliable,
    Msg_CaravanArrived,
    Msg_IsStuckAtCell,
    Msg_WaitFinish,
}
