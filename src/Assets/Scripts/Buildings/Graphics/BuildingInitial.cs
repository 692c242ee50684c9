using UnityEngine;

/// <summary>
/// This script is for removing when the building is loaded
/// </summary>
public class BuildingInitial : MonoBehaviour {

    public void init(Point gridPos) {
        Destroy(this);
    }
    
}
