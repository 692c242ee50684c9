/*
 * Holds one time record per queued group: group and per-unit totals, remaining seconds, and the
 * global time at which the group's current unit completes. Records are addressed by index and, as
 * UnitProduction uses them, sit at the same index as the matching group in UnitPrototypeHelper.
 * Adding or removing at one index must therefore be mirrored in both lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimePrototypeHelper
{
    public IList<TimePrototype> timePrototypes;

    public TimePrototypeHelper()
    {
        timePrototypes = new List<TimePrototype>(1);
    }

    public void createAndAddTimePrototype(int totalTime, int totalSecPerUnit, float firstUnitSecLeft, double completeTimeFirstUnit)
    {
        TimePrototype timeProt = new TimePrototype();

        timeProt.totalSecGroup = totalTime;
        timeProt.totalSecPerUnit = totalSecPerUnit;
        // Read from the global clock against completeTimeFirstUnit and clamped at 0, so the
        // firstUnitSecLeft argument does not set this field.
        timeProt.remainingSecPerUnit = Mathf.Max(0,(float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeFirstUnit));
        timeProt.completeTimeFirstUnit = completeTimeFirstUnit;
        // Subtracts time already spent on the first unit, e.g. total 30, per unit 10, 4 left gives
        // 30 - (10 - 4) = 24.
        timeProt.remainingSecGroup = totalTime - (totalSecPerUnit - firstUnitSecLeft);

        timePrototypes.Add(timeProt);
    }

    public void addTimeTotal(int indx, int extraTime)
    {
        timePrototypes[indx].totalSecGroup += extraTime;
        timePrototypes[indx].remainingSecGroup += extraTime;
    }

    public void removeTimeTotal(int indx, int extraTime)
    {
        timePrototypes[indx].totalSecGroup -= extraTime;
        timePrototypes[indx].remainingSecGroup -= extraTime;
    }

    public void removeAt(int indx)
    {
        timePrototypes.RemoveAt(indx);
    }

    public TimePrototype getPrototypeAt(int indx)
    {
        return timePrototypes[indx];
    }

    public IList<TimePrototype> getTimePrototypes()
    {
        return timePrototypes;
    }

    /// <summary>
    /// Needs both no remaining time and a total of exactly 0.
    /// </summary>
    public bool isTimePrototypeCompletedAt(int indx)
    {
        return (timePrototypes[indx].remainingSecGroup <= 0 && timePrototypes[indx].totalSecGroup == 0);
    }

    public class TimePrototype
    {
        public int totalSecGroup;
        public float remainingSecGroup;

        public int totalSecPerUnit;
        public float remainingSecPerUnit;

        public double completeTimeFirstUnit;
    }
}
