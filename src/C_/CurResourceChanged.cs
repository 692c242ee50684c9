/*
 * Declares a void callback type that receives a resource kind and an amount.
 */
using UnityEngine;

public delegate void CurResourceChanged(EResource res, int amount);
