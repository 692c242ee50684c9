/*
 * Helper state whose init finds the scene object named InventoryButton and reads its position and
 * RectTransform size; finish does nothing.
 */
using UnityEngine;

public class UHSFirstChestArrowInventoryButton : UserHelperState
{
    public UHSFirstChestArrowInventoryButton(UserHelperStateMachine stateMachine) : base(stateMachine) { }
    public override void init()
    {
       
        // GameObject.Find returns only active objects, so the button must be active when this
        // state begins.
        GameObject inventory = GameObject.Find ("InventoryButton");
        
        Vector3 position = inventory.transform.position;

        RectTransform t = inventory.GetComponent<RectTransform>();
        position -= Vector3.right * t.lossyScale.x * t.sizeDelta.x / 2; // click in the middle
        position += Vector3.up * t.lossyScale.y * t.sizeDelta.y;
       

        Vector3 movement = Vector3.up * 20;

    }
    public override void finish()
    {
    }
}
