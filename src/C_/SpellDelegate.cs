/*
 * Declares a callback type that receives one Spell and returns nothing.
 */
using UnityEngine;
public delegate void SpellDelegate(Spell spell);
