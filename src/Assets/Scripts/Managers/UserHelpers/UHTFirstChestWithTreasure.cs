/*
 * Fires as soon as any item in the main player's inventory has a model whose ContainsItem is true;
 * it rescans the whole inventory on every check and returns false when the inventory is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class UHTFirstChestWithTreasure: UserHelperTransition 
{
    public UHTFirstChestWithTreasure(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    {
        List<Item> items = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getAllItems();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i]._model.ContainsItem)
            {
                return true;
            }
        }

        

        return false;
    }
}
