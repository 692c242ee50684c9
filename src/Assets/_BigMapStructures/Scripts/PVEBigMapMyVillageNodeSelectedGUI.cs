/*
 * Places a marker over the player's own village node and sends the player home when its handler is
 * called. It shows and hides by switching the child Image components, not the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class PVEBigMapMyVillageNodeSelectedGUI : MonoBehaviour
{
    public PVEBigMapMyVillageNodeSelectedGUI()
    { }

    /// <summary>
    /// Unity skips Update and OnGUI for a disabled component. Its public methods still work when
    /// called.
    /// </summary>
    private void Awake()
    {
        useGUILayout = false;
        enabled = false;
    }

    public void showInfo(PVEBigMapNodeSelected bigMapnodeSel)
    {
        BigMapGraphNode node = bigMapnodeSel.getNnode();
	    setVisible(true);
        Transform transform = this.transform;
        CSTransform.setPosition(transform, node.getPos());
    }

    public void hide()
    {
        setVisible(false);
        CSTransform.setPosition(transform, new Vector2(-10, -10));
    }

    private void setVisible(bool visible)
    {
        Image[] ImagesUI = gameObject.GetComponentsInChildren<Image>();
        if (ImagesUI != null)
        {
            for (int i=0; i < ImagesUI.Length; i++)
            {
                ImagesUI[i].enabled = visible;
            }
        }
    }

    public void goHomeHandler()
    {
        Singleton<MapGUIManager>.Instance.returnToHome();
    }
}
