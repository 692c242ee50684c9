/*
 * Declares TotalResourceChanged, a void callback receiving a resource kind and amount.
 */
using UnityEngine;

public delegate void TotalResourceChanged(EResource res, int amount);
