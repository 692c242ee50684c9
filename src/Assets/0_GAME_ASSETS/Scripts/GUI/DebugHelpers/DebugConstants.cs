/*
 * Singleton holding two debug switches: GUI drawing is on by default and mana debugging is off.
 */
using UnityEngine;

public class DebugConstants : Singleton<DebugConstants>
{
    public bool drawGUI = true;
    public bool debugMana = false;
}
