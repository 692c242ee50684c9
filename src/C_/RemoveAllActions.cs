/*
 * Declares a callback that takes one string argument and returns nothing.
 */
using UnityEngine;

public delegate void RemoveAllActions(string custStr);
