/*
 * Declares a void callback type that receives the new destroyed percentage as a float.
 */
using UnityEngine;

public delegate void CurPercentageDestroyedChanged(float newPercentage);
