/*
 * Declares BuildingDelegate, a void callback type receiving the Building it concerns.
 */
using UnityEngine;
public delegate void BuildingDelegate(Building building);
