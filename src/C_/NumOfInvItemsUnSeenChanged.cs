/*
 * Declares a callback that receives the current count of unseen inventory items.
 */
using UnityEngine;
public delegate void NumOfInvItemsUnSeenChanged(int numItemsUnSeen);
