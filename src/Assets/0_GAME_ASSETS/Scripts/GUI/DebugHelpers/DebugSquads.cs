/*
 * Inspector-editable setup of debug squads, each a unit count, unit type and level, plus food
 * settings; it holds data only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugSquads : MonoBehaviour
{
    /// <summary>
    /// Serializable so Unity can show and store each squad entry inside the list in the inspector.
    /// </summary>
    [Serializable]
    public class Squad
    {
        public int numUnits = 1;
        public TID unitType = TID.TID_FOOTMAN;
        public int unitsLevel = 1;
    }

    public List<Squad> squads = new List<Squad>();
    public bool useFoodSquad = false;
    public int initalFood = 0;
    public int foodCounter = 0;
}
