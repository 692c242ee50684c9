/*
 * Wraps one replay's JSON node and reads or writes its fields on demand, so every change made
 * through the setters and save methods lands in the same node that getReplayData returns. Battle
 * items and commands are parsed into lists on first request and cached. Their save methods rewrite
 * the JSON array and replace the cache with a copy of the given list. isAttackReplay compares the
 * attacker's player ID with the main player's, and isVictory reverses the outcome for defence
 * replays.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Globalization;
using GarnoVik.Game;

namespace GarnoVik.Replay
{
    // "i" id, "ex" expiry, "s" state, "ai.pi" attacker, "dgs" defender's game state, "bi" battle (ts.st/ts.ct times,
    // r.g/r.f reward, d destroyed, ai items, sq commands); a short replay has no "sq"
    public class ReplayLog : IShortReplayLog
    {
        public enum State
        {
            Alert,
            NotSeen,
            Seen
        }

        private JSONNode replayData;
        private IList<BattleItem> battleItems;
        private IList<BattleCMD> battleCmds;

        public ReplayLog(JSONNode replayData)
        {
            this.replayData = replayData;
        }

        public JSONNode getReplayData()
        {
            return replayData;
        }

        public string getReplayID()
        {
            return replayData["i"].Value;
        }

        public State getState()
        {
            // setState stores the state as the enum's integer written as text: Alert is 0, NotSeen
            // is 1 and Seen is 2.
            return (State)replayData["s"].AsInt;
        }

        public void setState(State state)
        {
            replayData["s"] = ((int)state).ToString();
        }

        public bool isLongReplay()
        {
            // SimpleJSON returns a placeholder for a missing key that compares equal to null, so
            // this is false when "sq" is absent.
            return replayData["bi"]["sq"] != null;
        }

        #region players

        public string getAttackerName()
        {
            return replayData["ai"]["pi"]["pn"].Value;
        }

        public int getAttackerLevel()
        {
            return replayData["ai"]["pi"]["l"].AsInt;
        }

        public int getAttackerMana()
        {
            return replayData["ai"]["pi"]["ma"].AsInt;
        }

        public string getDefenderName()
        {
            return replayData["dgs"]["pi"]["pn"].Value;
        }

        public int getDefenderLevel()
        {
            return replayData["dgs"]["pi"]["l"].AsInt;
        }

        public bool isAttackReplay()
        {
            // True only when the attacker's player ID equals the main player's, which means the
            // main player made the attack.
            return replayData["ai"]["pi"]["pid"].Value == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        }

        #endregion

        #region battle

        public double getBattleStartTime()
        {
            return replayData["bi"]["ts"]["st"].AsDouble;
        }

        public double getBattleCompleteTime()
        {
            return replayData["bi"]["ts"]["ct"].AsDouble;
        }

        public double getBattleTimeAgo()
        {
            // Seconds since the battle completed, based on the global planner's current time. For
            // example, now 5000 and completion 4400 give 600.
            return SingletonEntity<GlobalTimePlanner>.Instance.nowSec() - getBattleCompleteTime();
        }

        public float getBattlePercentage()
        {
            return replayData["bi"]["d"].AsFloat;
        }

        public int getGold()
        {
            return replayData["bi"]["r"]["g"].AsInt;
        }

        public int getFood()
        {
            return replayData["bi"]["r"]["f"].AsInt;
        }

        public bool isVictory()
        {
            // For example, with a threshold of 50 and 60 destroyed, an attack replay counts as a
            // victory and a defence replay as a defeat. Exactly 50 counts as the attacker winning.
            float oneStarP = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR").FloatValue;
            bool attackerWon = getBattlePercentage() >= oneStarP;
            return isAttackReplay() ? attackerWon : !attackerWon;
        }

        public void saveReward(int gold, int food)
        {
            replayData["bi"]["r"]["g"] = gold.ToString();
            replayData["bi"]["r"]["f"] = food.ToString();
        }

        public void savePercentageDestroyed(float percentage)
        {
            // Invariant culture keeps '.' as the decimal separator whatever the device locale is.
            replayData["bi"]["d"] = percentage.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region battle items

        public IList<BattleItem> getBattleItems()
        {
            // Parsed only once; later calls return the cached list even if the JSON was changed
            // through getReplayData.
            if (battleItems == null)
            {
                JSONNode itemsN = replayData["bi"]["ai"];
                battleItems = new List<BattleItem>(itemsN.Count);
                for (int i = 0; i < itemsN.Count; i++)
                {
                    JSONNode itemN = itemsN[i];
                    BattleItem battleItem = new BattleItem();
                    battleItem.model = getCommonModel((TID)itemN["t"].AsInt, itemN["l"].AsInt);
                    battleItem.count = itemN["c"].AsInt;
                    battleItem.spawn = itemN["s"].AsInt;
                    battleItems.Add(battleItem);
                }
            }
            return battleItems;
        }

        public void saveBattleItems(IList<BattleItem> items)
        {
            JSONArray itemsN = new JSONArray();
            for (int i = 0; i < items.Count; i++)
            {
                // Parsing "{}" gives an empty JSON object that is then filled with this item's
                // keys.
                JSONNode itemN = JSONNode.Parse("{}").AsObject;
                itemN["t"] = items[i].model.getTID().ToStringAsInt();
                itemN["l"] = items[i].model.getLevel().ToString();
                itemN["c"] = items[i].count.ToString();
                itemN["s"] = items[i].spawn.ToString();
                itemsN.Add(itemN);
            }
            replayData["bi"]["ai"] = itemsN;
            // The cache is a copy, so later changes to the caller's list don't alter it, though
            // the BattleItem objects themselves are shared.
            battleItems = new List<BattleItem>(items);
        }

        public UnitInfoController getUnitInfoController()
        {
            UnitInfoController unitInfoController = new UnitInfoController();
            IList<BattleItem> items = getBattleItems();
            for (int i = 0; i < items.Count; i++)
            {
                TID tid = items[i].model.getTID();
                // Spell items are skipped; only unit items become unit infos.
                if (!TIDExtensions.isUnitTid(tid))
                    continue;
                // Each counted unit gets its own entry and a new ID. For example, an item with
                // count 3 adds three entries at its model's level.
                for (int c = 0; c < items[i].count; c++)
                {
                    unitInfoController.addUnitInfo(AdminID.getNextValidID(), tid, items[i].model.getLevel());
                }
            }
            return unitInfoController;
        }

        #endregion

        #region battle commands

        public IList<BattleCMD> getBattleCMDSeq()
        {
            if (battleCmds == null)
            {
                JSONNode cmdsN = replayData["bi"]["sq"];
                battleCmds = new List<BattleCMD>(cmdsN.Count);
                for (int i = 0; i < cmdsN.Count; i++)
                {
                    JSONNode cmdN = cmdsN[i];
                    BattleCMD battleCmd = new BattleCMD();
                    battleCmd.cmd = (CMD)cmdN["c"].AsInt;
                    battleCmd.cell = new Point(cmdN["x"].AsInt, cmdN["y"].AsInt);
                    // Commands without a "t" key carry no model. This matches saveBattleCmdsSeq,
                    // which writes "t" and "l" only when a model is set.
                    battleCmd.model = (cmdN["t"] != null) ? getCommonModel((TID)cmdN["t"].AsInt, cmdN["l"].AsInt) : null;
                    battleCmd.timeStamp = cmdN["ts"].AsDouble;
                    battleCmds.Add(battleCmd);
                }
            }
            return battleCmds;
        }

        public void saveBattleCmdsSeq(IList<BattleCMD> cmds)
        {
            JSONArray cmdsN = new JSONArray();
            for (int i = 0; i < cmds.Count; i++)
            {
                JSONNode cmdN = JSONNode.Parse("{}").AsObject;
                cmdN["c"] = ((int)cmds[i].cmd).ToString();
                cmdN["x"] = cmds[i].cell.x.ToString();
                cmdN["y"] = cmds[i].cell.y.ToString();
                if (cmds[i].model != null)
                {
                    cmdN["t"] = cmds[i].model.getTID().ToStringAsInt();
                    cmdN["l"] = cmds[i].model.getLevel().ToString();
                }
                // This value is set through the AsDouble setter, unlike the other fields, which
                // are written as strings.
                cmdN["ts"].AsDouble = cmds[i].timeStamp;
                cmdsN.Add(cmdN);
            }
            replayData["bi"]["sq"] = cmdsN;
            // As with battle items, the cache becomes a copy of the given list.
            battleCmds = new List<BattleCMD>(cmds);
        }

        #endregion

        private static ICommonModel getCommonModel(TID tid, int level)
        {
            // Any TID that isn't a unit TID is looked up as a spell model.
            if (TIDExtensions.isUnitTid(tid))
                return BaseModel<UnitModel>.getByTID(tid, level);
            return BaseModel<SpellModel>.getByTID(tid, level);
        }
    }
}
