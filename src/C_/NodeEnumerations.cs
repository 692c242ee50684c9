/*
 * Defines -1 as the value that marks an invalid node index.
 */
using UnityEngine;

public enum NodeEnumerations {
    Invalid_Node_Indx = -1
}
