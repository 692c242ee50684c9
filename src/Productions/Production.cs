/*
 * Shared state for a timed production job: the building it belongs to, a pause flag with the
 * global time at which pausing happened, running total and remaining seconds, and a per-frame
 * produce flag. Subclasses implement update and isCompleted, change the time counters only through
 * the protected helpers, and set produceThisFrame, which callers read with needToProduce and can
 * reset with setNeedToProduce.
 */
using UnityEngine;

namespace Productions
{
    public abstract class Production
    {
        public const int IN_PROGRESS = 0;
        /// <summary>
        /// Written only by setPaused(true), from the global clock.
        /// </summary>
        public double pausedSec = 0;

		public int buildingID;
        protected bool paused = false;
        public int totalSec;
        public float remainingSec;
        protected bool produceThisFrame = false;
        protected bool isUnitProd = false;

        #region Abstract Functions

        public abstract void update(float dt);
        public abstract bool isCompleted();

        #endregion

        #region Functions

        protected Production()
        {
        }

        /// <summary>
        /// Unpausing leaves pausedSec holding the time of the last pause.
        /// </summary>
        public void setPaused(bool paused)
        {
            if (paused)
            {
                pausedSec = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
            }

            this.paused = paused;
        }

        public bool isPaused()
        {
            return paused;
        }

        public bool needToProduce()
        {
            return produceThisFrame;
        }

        public void setNeedToProduce(bool needToProduce)
        {
            produceThisFrame = needToProduce;
        }



        public bool isUnitProdution()
        {
            return isUnitProd;
        }

        #region Helper Functions

        /// <summary>
        /// Adds the same amount to both counters, so they move together.
        /// </summary>
        protected void addProductionTime(int time)
        {
            addProductionTotalTime(time);
            addProductionRemainingTime(time);
        }

        /// <summary>
        /// The total is truncated to whole seconds while the remaining time keeps the fraction,
        /// e.g. 2.7 takes 2 from totalSec and 2.7 from remainingSec.
        /// </summary>
        protected void takeProductionTime(float time)
        {
            takeProductionTotalTime((int)time);
            takeProductionRemainingTime(time);
        }

        protected void addProductionTotalTime(int time)
        {
            totalSec += time;
        }

        protected void addProductionRemainingTime(float time)
        {
            remainingSec += time;
        }

        protected void takeProductionTotalTime(int time)
        {
            totalSec -= time;
        }

        protected void takeProductionRemainingTime(float time)
        {
            remainingSec -= time;
        }
        #endregion
        #endregion

    }
}
