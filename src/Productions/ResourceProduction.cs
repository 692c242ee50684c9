/*
 * Tracks resource production for a building: queued time is the unit count times the building
 * level's ManaTrainingTime, added to or taken from the base Production timer as units are added or
 * removed. Each update counts down the current unit. Once the planner reports completeTime
 * reached, it flags produceThisFrame and restarts the countdown for one more unit. Production
 * counts as finished only when nResourceUnits is zero.
 */
using UnityEngine;

namespace Productions
{
	public class ResourceProduction : Production
	{
		public int					nResourceUnits;
		public TID					resourceTID;
		public TID					buildingTID;
		public int					buildingLvl;
		public int					secPerUnit;
		public float 				remainingSecPerUnit;	// si no es un unit, para la progress bar
		public double				completeTime;			//Tiempo en que se completa la producción de la primera unidad

		public ResourceProduction(	int buildingID, int buildingLvl, TID buildingTID,
									TID resourceTID, int nResourceUnits,
									double completeTimeFirstUnit, float remainingSecFirstUnit)
		{
			isUnitProd					= false;
			this.buildingID				= buildingID;
			this.buildingTID			= buildingTID;
			this.buildingLvl			= buildingLvl;
			this.resourceTID			= resourceTID;
			this.nResourceUnits			= nResourceUnits;
			this.completeTime			= completeTimeFirstUnit;

			// Seeds the progress bar countdown with the seconds the planner reports are left until
			// the first unit completes.
			remainingSecPerUnit			= (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeFirstUnit);
			createAndAddResourceAndTime(buildingTID, buildingLvl, nResourceUnits);
		}

		//---- overridden methods

		public override void update(float dt)
		{
			//---- gather mode (by elapsed time)
			remainingSecPerUnit		-= dt;
			takeProductionRemainingTime(dt);
			if (SingletonEntity<GlobalTimePlanner>.Instance.isComplete (completeTime)) {
				produceThisFrame		= true;
				// Restart the cycle for the next unit: both the countdown and the completion time
				// are set one unit's duration ahead of now.
				remainingSecPerUnit		= secPerUnit;
				completeTime			= SingletonEntity<GlobalTimePlanner> .Instance.nowSec() + secPerUnit;
			}
		}

		public override bool isCompleted()
		{
			return nResourceUnits == 0;
		}

		//---- methods

		void createAndAddResourceAndTime(TID buildingTID, int buildingLvl, int nResourceUnits)
		{
			int totalSec			= calculateTime(buildingTID, buildingLvl, nResourceUnits);
			// Kept so update can restart each cycle with a single unit's duration.
			this.secPerUnit			= calculateTime(buildingTID, buildingLvl, 1);

			addProductionTime(totalSec);
		}

		int calculateTime(TID buildingTID, int buildingLvl, int numResourceUnits)
		{
			BuildingModel model		= BaseModel<BuildingModel>.getByTID(buildingTID, buildingLvl);
			int secPerUnit			= model.ManaTrainingTime;
			
			// For example, 3 units with a ManaTrainingTime of 20 give 60 seconds.
			return numResourceUnits * secPerUnit;
		}

		/// <summary>
		/// Añadir N resource units al BuildingUnitsProduction
		/// </summary>
		public void addResourceUnits(int numResourceUnits)
		{
			this.nResourceUnits			+= numResourceUnits;
			int totalSecToAdd			 = calculateTime(buildingTID, buildingLvl, numResourceUnits);
			
			addProductionTime(totalSecToAdd);
		}

		/// <summary>
		/// Quitar N resource units al BuildingUnitsProduction.
		/// </summary>
		public void removeResourceUnits(int numResourceUnits)
		{
			// The time is derived from the removed count alone, so it matches what
			// addResourceUnits added for the same count.
			int totalSecToRemove		= calculateTime(buildingTID, buildingLvl, numResourceUnits);
			this.nResourceUnits			-= numResourceUnits;

			takeProductionTime(totalSecToRemove);
		}
	}
}
