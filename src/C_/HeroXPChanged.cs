/*
 * Declares HeroXPChanged, a void callback type receiving an integer XP value.
 */
using UnityEngine;

public delegate void HeroXPChanged(int xp);
