/*
 * MonoBehaviour holding editor flags and an optional example prefab object, which clear destroys.
 */
using UnityEngine;

public class BattleMapEditor : MonoBehaviour
{
    public bool active;

    private GameObject _examplePrefab;
    private bool _inputEnabled = true;

    public void clear()
    {
        if (_examplePrefab != null)
        {
            Destroy(_examplePrefab);
            // Nulling the field after Destroy makes a repeated clear a no-op.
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

    public void activateAllStaff()
    {
        gameObject.SetActive(true);
        active = true;
        _inputEnabled = true;
    }
}
