/*
 * Declares a callback type that receives a single integer mana amount.
 */
using UnityEngine;

public delegate void ManaChanged(int amount);
