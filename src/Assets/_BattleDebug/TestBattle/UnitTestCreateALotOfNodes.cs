/*
 * Holds only an empty constructor, with no fields or behaviour.
 */
using UnityEngine;

public class UnitTestCreateALotOfNodes
{
      
    public UnitTestCreateALotOfNodes()
    {
    }
}
