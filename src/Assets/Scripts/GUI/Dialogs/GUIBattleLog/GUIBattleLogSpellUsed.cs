using UnityEngine;

public class GUIBattleLogSpellUsed : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    }
}
