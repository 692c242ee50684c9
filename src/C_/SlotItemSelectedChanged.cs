/*
 * Declares a callback that receives the selected slot's HeroItemModel.SlotName value.
 */
using UnityEngine;
public delegate void SlotItemSelectedChanged(HeroItemModel.SlotName slotSelectedName);
