/*
 * Declares UnitDelegate, a void callback type receiving the Unit it concerns.
 */
using UnityEngine;
public delegate void UnitDelegate(Unit unit);
