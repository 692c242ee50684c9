/*
 * Declares AllBuildingsDestroyed, a void callback type that takes no arguments.
 */
using UnityEngine;

public delegate void AllBuildingsDestroyed();
