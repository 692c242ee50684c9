/*
 * Declares TimeChanged, a void callback type receiving a time in seconds.
 */
using UnityEngine;

public delegate void TimeChanged(int sec);
