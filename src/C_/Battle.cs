/*
 * Declares Battle, a void callback type that takes no arguments at all.
 */
using UnityEngine;

public delegate void Battle();
