/*
 * Fills an end-of-battle list with one entry for each unit type and level the attacker spawned,
 * reading the counts from the battle statistics. init must run before updateData, because it finds
 * the child UIList that updateData fills. Entries are built by generateButton and laid out by a
 * single Reposition call at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndDialogTroopLost : MonoBehaviour {
    public EndDialogTroopLostElement _unitButtopPrefab;

    private UIList _list;
    private List<SpawnButton> _buttons;
    private SpawnButton _buttonSelected;
    private AttackGUIManager _attackGUIManager;    

    public void init(){
        _list = GetComponentInChildren<UIList>();
    }

    public void updateData(AttackManager attackMan) {
        IDictionary<TID, Dictionary<int, int> > troopLostDictionary = attackMan.getBattleController().getBattleStadistics().unitsAttackerSpawn;
        Transform newItemTransform;
        TID tidKey;
        foreach(KeyValuePair<TID, Dictionary<int, int>> tidPair in troopLostDictionary) {
            tidKey = tidPair.Key;
            // Dog entries are skipped, so they never appear in this list even when the statistics
            // record them.
            if(tidKey == TID.TID_DOG) 
                continue;
            foreach(KeyValuePair<int, int> levelPair in tidPair.Value) {
                newItemTransform = generateButton(tidKey, levelPair.Key, levelPair.Value);
                // SetParent keeps the world transform, so the local scale is set back to one
                // afterwards to match the list.
                newItemTransform.SetParent(_list.transform);
                newItemTransform.localScale = Vector3.one;
            }
        }
        _list.Reposition(true);
    }

    private Transform generateButton(TID tid, int level, int numUnits){
        EndDialogTroopLostElement item = Instantiate(_unitButtopPrefab.gameObject).GetComponent<EndDialogTroopLostElement>();
        item.updateData(tid, level, numUnits);
        item.GetComponent<Button>().onClick = null;
        return item.transform;
    }
}
