/*
 * Declares TreasureCollected, a void callback receiving a treasure's TID and level.
 */
using UnityEngine;

public delegate void TreasureCollected(TID tid, int level);
