/*
 * Declares a callback that receives a chest model and its treasure count.
 */
using UnityEngine;

public delegate void NumTreasuresChanged(ChestModel chestModel, int nTreasures);
