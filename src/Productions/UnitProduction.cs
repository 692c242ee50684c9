/*
 * Unit training queue for one building, kept in three parts: unit groups (type, level, count) in
 * UnitPrototypeHelper, matching time records at the same index in TimePrototypeHelper, and
 * individual unit IDs in UnitInfoController. Only the group at index 0 is in progress. update
 * refreshes its per-unit remaining time from the global clock and subtracts the elapsed amount
 * from group and overall remaining time. It also raises produceThisFrame once the unit's
 * completion time is reached, after which removeUnitAndUpdateTimeForNextUnit takes out one unit
 * and restarts the clock. Adding or removing units merges into an existing group with the same
 * type and level, or creates or deletes one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Productions
{
    public class UnitProduction : Production
    {
        #region Variables

        public UnitInfoController unitInfoController;
        public UnitPrototypeHelper unitProtHelper;
        public TimePrototypeHelper timePrototypeHelper;

        /// <summary>
        /// Set whenever a group leaves the queue; hasUnitPrototypeInProgressChanged reads and
        /// clears it.
        /// </summary>
        private bool unitPrototypeChangedThisFrame;

        #endregion

        #region Functions

        public UnitProduction(int buildingID, int buildingLvl, int unitID, TID tid, int unitLevel, bool paused, float remainingSecFirstUnit, double completeTimeFirstUnit)
        {
            this.paused = paused;
            isUnitProd = true;
			this.buildingID = buildingID;
            unitProtHelper = new UnitPrototypeHelper();
            timePrototypeHelper = new TimePrototypeHelper();
            unitInfoController = new UnitInfoController();

            // The queue starts with a single unit; the passed remaining time and completion time
            // let a unit that is already in progress resume.
            createAndAddUnitAndTimePrototype(tid, unitLevel, 1, unitID, remainingSecFirstUnit, completeTimeFirstUnit);
        }

		public override void update(float dt)
        {
            // Needs at least one queued group, since only index 0 is advanced.
            TimePrototypeHelper.TimePrototype timeProt = timePrototypeHelper.getPrototypeAt(0);

            float lastRemainTime = timeProt.remainingSecPerUnit;

            float lastRemainTimeSecPerUnit = timeProt.remainingSecPerUnit;
            timeProt.remainingSecPerUnit = (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(timeProt.completeTimeFirstUnit);
            if (lastRemainTimeSecPerUnit < timeProt.remainingSecPerUnit)
            {
                Debug.Log("fdas " + (timeProt.remainingSecPerUnit - lastRemainTimeSecPerUnit));
            }
            // The clamp keeps the step from exceeding the previous remaining time, e.g. last 3,
            // clock gives -2, stored 0, step 3.
            timeProt.remainingSecPerUnit = timeProt.remainingSecPerUnit < 0 ? 0 : timeProt.remainingSecPerUnit;
            float currRemainTimeSecPerUnit = timeProt.remainingSecPerUnit;

            // Elapsed time since the last update, e.g. 5.0 before and 4.2 now subtracts 0.8 from
            // the group and from the production's remaining time.
            float diffDt = lastRemainTime - currRemainTimeSecPerUnit;
            timeProt.remainingSecGroup -= diffDt;
            takeProductionRemainingTime(diffDt);

            if (SingletonEntity<GlobalTimePlanner>.Instance.isComplete(timeProt.completeTimeFirstUnit))
            {
                // Never cleared in this class; the caller resets it through setNeedToProduce.
                produceThisFrame = true;
            }
        }

        /// <summary>
        /// Returns the ID of whichever unit info findAnyUnitInfo matches for the front group's type
        /// and level, then removes that info and one unit from the count.
        /// </summary>
        public int removeUnitAndUpdateTimeForNextUnit()
        {
            UnitPrototypeHelper.UnitPrototype prototype = unitProtHelper.getPrototypeAt(0);

            int unitID = unitInfoController.findAnyUnitInfo(prototype.tid, prototype.unitLevel).ID;

            unitInfoController.removeAnyUnitInfo(prototype.tid, prototype.unitLevel);
            unitProtHelper.removeUnits(0, 1);

            TimePrototypeHelper.TimePrototype time = timePrototypeHelper.getPrototypeAt(0);
            // A group that reached zero units is removed from both parallel lists at index 0,
            // keeping their indices aligned.
            if (unitProtHelper.isUnitPrototypeCompletedAt(0))
            {
                unitPrototypeChangedThisFrame = true;

                unitProtHelper.removeAt(0);
                timePrototypeHelper.removeAt(0);
            }

            // Whether the front is the same group or the next one, its clock restarts for a full
            // unit, e.g. now 1000 and 12 s per unit completes at 1012.
            if (!isCompleted())
            {
                time = timePrototypeHelper.getPrototypeAt(0);
                time.remainingSecPerUnit = time.totalSecPerUnit;
                time.completeTimeFirstUnit = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + time.totalSecPerUnit;
            }

            return unitID;
        }

        public UnitPrototypeHelper.UnitPrototype getUnitProtoypeInProgress()
        {
            return unitProtHelper.getPrototypeAt(0);
        }

        public TimePrototypeHelper.TimePrototype getTimeProtoypeInProgress()
        {
            return timePrototypeHelper.getPrototypeAt(0);
        }

        public override bool isCompleted()
        {
            return unitProtHelper.isCompleted();
        }

        #region Helper functions

        public TID getPrototypeInProgressTID()
        {
            return unitProtHelper.getPrototypeAt(0).tid;
        }

        public int getPrototypeInProgressLevel()
        {
            return unitProtHelper.getPrototypeAt(0).unitLevel;
        }

        /// <summary>
        /// For an existing group, one unit's training time is added to that group's time record and
        /// to the production totals; otherwise a new group is appended at the end of the queue.
        /// </summary>
        public void addOrIncUnitPrototype(TID tid, int level, int unitID)
        {
            int index = unitProtHelper.getUnitPrototypeIndx(tid, level);
            if (index != -1)
            {
                unitInfoController.addUnitInfo(unitID, tid, level);

                unitProtHelper.addUnits(index, 1);

                int unitTime = calculateTime(tid, level, 1);

                timePrototypeHelper.addTimeTotal(index, unitTime);

                addProductionTime(unitTime);
            }
            else
            {
                createAndAddUnitAndTimePrototype(tid, level, 1, unitID);
            }
        }

        /// <summary>
        /// A type and level not in the queue is ignored. Otherwise one unit and one unit's training
        /// time are taken from the group and from the production totals.
        /// </summary>
        public void removeOrDecUnitPrototype(TID tid, int level)
        {
            int index = unitProtHelper.getUnitPrototypeIndx(tid, level);

            if (index != -1)
            {
                unitInfoController.removeAnyUnitInfo(tid, level);

                unitProtHelper.removeUnits(index, 1);

                int unitTime = calculateTime(tid, level, 1);
                timePrototypeHelper.removeTimeTotal(index, unitTime);

                // An emptied group is removed from both lists at the same index.
                if (unitProtHelper.isUnitPrototypeCompletedAt(index))
                {
                    unitPrototypeChangedThisFrame = true;

                    unitProtHelper.removeAt(index);
                    timePrototypeHelper.removeAt(index);

                    takeProductionTime(unitTime);

                    // The group now at index 0 gets a fresh full unit time counted from now.
                    if (!unitProtHelper.isCompleted())
                    {
                        TimePrototypeHelper.TimePrototype timeProt = timePrototypeHelper.getPrototypeAt(0);
                        timeProt.remainingSecPerUnit = timeProt.totalSecPerUnit;
                        timeProt.completeTimeFirstUnit = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + timeProt.totalSecPerUnit;
                    }
                }
                else
                {
                    takeProductionTime(unitTime);
                }
            }
        }

        /// <summary>
        /// A remaining time of -1 means a full unit's time, e.g. 10 s per unit gives a group
        /// remaining of 10 - (10 - 10) = 10 for one unit.
        /// </summary>
        private void createAndAddUnitAndTimePrototype(TID TID, int level, int numUnits, int unitID, float reaminingSecPerUnit = -1, double completeTimeFirstUnit = -1)
        {
            unitInfoController.addUnitInfo(unitID, TID, level);
            unitProtHelper.createAndAddUnitPrototype(TID, level, numUnits);

            int unitTime = calculateTime(TID, level, 1);
            int totalTime = unitTime * numUnits;

            float remainingSecFirstUnit = reaminingSecPerUnit == -1 ? unitTime : reaminingSecPerUnit;
            timePrototypeHelper.createAndAddTimePrototype(totalTime, unitTime, remainingSecFirstUnit, completeTimeFirstUnit);
            addProductionTime(totalTime);
        }

        /// <summary>
        /// Training time comes from the unit model for the type and level, multiplied by the count.
        /// </summary>
        private int calculateTime(TID tid, int level, int numUnits)
        {
            int trainingTime = BaseModel<UnitModel>.getByTID(tid, level).TrainingTime;

            return numUnits * trainingTime;
        }

        /// <summary>
        /// Read-and-clear, so each change is reported once.
        /// </summary>
        public bool hasUnitPrototypeInProgressChanged()
        {
            bool result = unitPrototypeChangedThisFrame;
            unitPrototypeChangedThisFrame = false;

            return result;
        }

        public List<UnitPrototypeHelper.UnitPrototype> getUnitPrototypes()
        {
            return unitProtHelper.getUnitPrototypes();
        }


        public UnitPrototypeHelper getUnitPrototypeHelper()
        {
            return unitProtHelper;
        }

        public UnitInfoController getUnitInfoController()
        {
            return unitInfoController;
        }

        public IList<TimePrototypeHelper.TimePrototype> getTimePrototypes()
        {
            return timePrototypeHelper.getTimePrototypes();
        }

        #endregion

        #endregion

    }
}
