/*
 * Declares a callback that is told whether the selection lies in equipment.
 */
using UnityEngine;
public delegate void SelectionChanged(bool isSelectionInEquipment);
