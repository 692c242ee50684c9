/*
 * Declares VictoryChanged, a void callback type receiving a victory flag as bool.
 */
using UnityEngine;

public delegate void VictoryChanged(bool victory);
