using UnityEngine;

/// <summary>
/// The debug editor of battle maps: it shows an example of the entity to place where the player points.
/// </summary>
public class BattleMapEditor : MonoBehaviour
{
    public bool active;

    private GameObject _examplePrefab;
    private bool _inputEnabled = true;

    /// <summary>
    /// Takes the example off the map, when the map closes.
    /// </summary>
    public void clear()
    {
        if (_examplePrefab != null)
        {
            Destroy(_examplePrefab);
            _examplePrefab = null;
        }
    }

    public void deleteExamplePrefab()
    {
        clear();
    }

    public void setInputEnabled(bool inputEnabled)
    {
        _inputEnabled = inputEnabled;
    }

    /// <summary>
    /// Turns the editor on, with its input, for the map the debug menu has just loaded.
    /// </summary>
    public void activateAllStaff()
    {
        gameObject.SetActive(true);
        active = true;
        _inputEnabled = true;
    }
}
