using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The army the debug menu attacks a battle map with when it tests it: squads of units, or a fixed number of units per
/// squad when useFoodSquad is set.
/// </summary>
public class DebugSquads : MonoBehaviour
{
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
