/*
 * Records a battle as a timestamped list of commands and writes it, with rewards and item usage,
 * into a JSON replay log. The constructor subscribes to static spawn events and to the battle
 * controller's start and end events. Unit spawns become SpawnUnit commands and spell casts become
 * CastSpell commands; the end of battle appends EndBattle and fills the log. createReplayLog must
 * run before the battle ends, since completion writes into that log, and clear must run to detach
 * the handlers. The filled log is read back whole or as a trimmed copy without the command queue.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;

namespace GarnoVik.Replay
{
    /// <summary>
    /// Pairs a spawned entity's TID with the cell it appeared in.
    /// </summary>
    public struct SpawnInfo
    {
        public TID spawnTID;
        public Point spawnCell;

        public SpawnInfo(TID t, Point c)
        {
            spawnTID = t;
            spawnCell = c;
        }
    }

    public class MediaRecorder
    {
        private IList<BattleCMD> battleCmds;
        private ReplayLog replayLog;
        private GarnovikTMemoryStream memStream;
        private IList<SpawnInfo> spawnInfos;
        private bool recording;
        private double startTS, endTS;
        private int prevSpawnCount;

        public MediaRecorder()
        {
            battleCmds = new List<BattleCMD>(200);
            replayLog = null;

            // These events are static, so the recorder stays referenced and keeps receiving spawns
            // until clear removes the handlers.
            BattleMapGameEntity.UnitPreSpawnEvent += onUnitSpawnHandler;
            BattleMapGameEntity.SpellSpawnEvent += onSpellSpawnHandler;

            BattleMap.Instance.getAttackManager().getBattleController().OnEndBattle += onEndBattle;
            BattleMap.Instance.getAttackManager().getBattleController().OnStartBattle += onStartBattle;
        }

        private void onStartBattle()
        {
            recording = true;
            // The same GlobalTimePlanner clock stamps each command, so command times can be
            // compared with the start and end marks.
            startTS = GlobalTimePlanner.Instance.nowSec();
        }

        public void recordFrame(float dt)
        {
            if (!recording) return;
        }

        private void onUnitSpawnHandler(Unit unit)
        {
            // Units created by a spell are skipped, since the spell itself is recorded as a
            // CastSpell command.
            if (!unit.unitModel.isUnitFromSpell())
                record(unit, CMD.SpawnUnit, unit.cell);
        }

        private void onSpellSpawnHandler(Spell spell)
        {
            record(spell, CMD.CastSpell, spell.getCenterCell());
        }

        private void onEndBattle()
        {
            recording = false;
            endTS = GlobalTimePlanner.Instance.nowSec();
            // EndBattle carries no entity, so its model is null and its cell is a default Point.
            record(null, CMD.EndBattle, new Point());
            completeReplay();
        }

        private void record(BattleMapGameEntity entity, CMD cmd, Point cell)
        {
            BattleCMD brc = new BattleCMD();
            brc.cmd = cmd;
            brc.cell = cell;
            // Only the entity's common model is kept in the command, not the entity itself.
            brc.model = (entity != null) ? entity.getCommonModel() : null;
            brc.timeStamp = GlobalTimePlanner.Instance.nowSec();
            battleCmds.Add(brc);
        }

        public void createReplayLog(JSONNode replayN)
        {
            replayLog = new ReplayLog(replayN);
        }

        private void completeReplay()
        {
            BattleController battleCntrl = BattleMap.Instance.getAttackManager().getBattleController();
            BattleInfo battleInfo = battleCntrl.getBattleInfo();

            // Gold
            int gold = battleInfo.getCurResourceReward(EResource.GOLD);
            // Food
            int food = battleInfo.getCurResourceReward(EResource.FOOD);
            // Convert atk items to battle items.
            IList<BattleItem> battleItems = atkItems2BattleItems();

            replayLog.saveBattleItems(battleItems);
            replayLog.saveBattleCmdsSeq(battleCmds);
            replayLog.saveReward(gold, food);
            replayLog.savePercentageDestroyed(battleInfo.getCurPercentageDestroyed());

            // Start and end times are written under bi.ts as st and ct, after the save calls have
            // filled the rest of the log.
            replayLog.getReplayData()["bi"]["ts"]["st"].AsDouble = startTS;
            replayLog.getReplayData()["bi"]["ts"]["ct"].AsDouble = endTS;
        }

        private IList<BattleItem> atkItems2BattleItems()
        {
            AttackItems atkItems = BattleMap.Instance.getAttackManager().getAttackItems();
            IList<AttackItem> atkItemList = atkItems.getItems();
            IList<BattleItem> battleItems = new List<BattleItem>(atkItemList.Count);
            for (int i = 0; i < atkItemList.Count; i++)
            {
                AttackItem atkItem = atkItemList[i];
                BattleItem battleItem = new BattleItem();
                battleItem.model = atkItem.getCommonModel();
                battleItem.count = atkItem.getStartUnitsCount();
                // spawn counts how many units left the item: with a start of 10 and 4 remaining it
                // is 6, and Abs keeps it non-negative.
                battleItem.spawn = Mathf.Abs(atkItem.getStartUnitsCount() - atkItem.getNumUnits());
                battleItems.Add(battleItem);
            }
            return battleItems;
        }

        public void clear()
        {
            BattleMapGameEntity.UnitPreSpawnEvent -= onUnitSpawnHandler;
            BattleMapGameEntity.SpellSpawnEvent -= onSpellSpawnHandler;
            BattleMap.Instance.getAttackManager().getBattleController().OnEndBattle -= onEndBattle;
            BattleMap.Instance.getAttackManager().getBattleController().OnStartBattle -= onStartBattle;
        }

        public JSONNode getLongReplay()
        {
            return replayLog.getReplayData();
        }

        public JSONNode getShortReplay()
        {
            // Serialising to text and parsing again makes an independent copy, so removing the
            // command queue below leaves the stored replay untouched.
            JSONNode longReplay = JSONNode.Parse(replayLog.getReplayData().ToString());
            JSONNode shortReplay = JSONNode.Parse("{}").AsObject;
            // The "" + prefix stores these values as JSON strings, including the fixed value 2
            // under s.
            shortReplay["i"] = "" + longReplay["i"].Value;
            shortReplay["s"] = "" + 2;
            shortReplay["ex"] = "" + longReplay["ex"].Value;
            shortReplay["ai"]["pi"] = longReplay["ai"]["pi"];
            shortReplay["dgs"]["pi"] = longReplay["dgs"]["pi"];
            shortReplay["bi"] = longReplay["bi"];
            shortReplay["bi"].Remove("sq"); // remove 'battle cmd queue'.
            return shortReplay;
        }
    }
}
