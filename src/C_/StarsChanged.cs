/*
 * Declares a callback that receives the current star count and the increment.
 */
using UnityEngine;

public delegate void StarsChanged(int curStars , int incrementedStars );
