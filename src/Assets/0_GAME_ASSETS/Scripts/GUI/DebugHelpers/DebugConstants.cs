using UnityEngine;

/// <summary>
/// The switches of the debug tools: draw the debug menu, test the battle maps without mana.
/// </summary>
public class DebugConstants : Singleton<DebugConstants>
{
    public bool drawGUI = true;
    public bool debugMana = false;
}
