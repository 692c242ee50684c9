/*
 * Declares an empty class whose only constructor does nothing and stores nothing.
 */
using UnityEngine;

public class PreComputedBuildingTargets
{
    public PreComputedBuildingTargets()
    {

    }
}
