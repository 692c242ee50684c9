/*
 * Fires while an active object named ItemsDialog exists and its GUIItemDialog reports being
 * visible; without that object it returns false.
 */
using UnityEngine;

public class UHTFirstChestFinish : UserHelperTransition 
{
    public UHTFirstChestFinish(UserHelperStateMachine stateMachine) : base(stateMachine) { }
    public override bool checkChangeState()
    {
        GameObject itemsDialog = GameObject.Find("ItemsDialog");
        if (itemsDialog != null)
        {
         return itemsDialog.GetComponent<GUIItemDialog>().isVisible();
        }
        return false;
    }
}
