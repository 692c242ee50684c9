/*
 * Declares a callback type with no arguments and no return value.
 */
using UnityEngine;

public delegate void RemoveTrigger();
