/*
 * Shows or hides a node attack panel by enabling or disabling every child Image. Showing also
 * moves the panel onto the node's position; hiding moves it to (-10, -10).
 */
using UnityEngine;
using UnityEngine.UI;

public class PVEBigMapNodeAttackGUI : MonoBehaviour
{
    public void showInfo(PVEBigMapNodeAttack nodeAttack)
    {
        setVisible(true);
        CSTransform.setPosition(transform, nodeAttack.getNnode().getPos());
    }

    public void hide()
    {
        setVisible(false);
        CSTransform.setPosition(transform, new Vector2(-10, -10));
    }

    private void setVisible(bool visible)
    {
        // By default GetComponentsInChildren includes this object's own Image and skips inactive
        // children.
        Image[] ImagesUI = gameObject.GetComponentsInChildren<Image>();
        if (ImagesUI != null)
        {
            for (int i = 0; i < ImagesUI.Length; i++)
            {
                ImagesUI[i].enabled = visible;
            }
        }
    }
}
