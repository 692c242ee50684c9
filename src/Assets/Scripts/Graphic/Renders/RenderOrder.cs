/*
 * Applies a sorting layer and order to every Renderer in a hierarchy, depth first, from the
 * RenderOrderModel named defaultName + "_" + object name; e.g. "Base" with a child "Roof" looks up
 * "Base_Roof". Objects with no matching model keep their current settings.
 */
using UnityEngine;

public static class RenderOrder 
{
    public static void renderOrder(Transform root, string defaultName)
    {
        renderOrderHelper(root, defaultName);
    }

    private static void renderOrderHelper(Transform tranform, string name)
    {
        if (tranform.GetComponent<Renderer>() != null)
        {
            RenderOrderModel rORMod = RenderOrderModel.findByProperty("Name", name + "_" + tranform.name);
            if (rORMod != null)
            {
                tranform.GetComponent<Renderer>().sortingLayerName = rORMod.LayerName;
                tranform.GetComponent<Renderer>().sortingOrder = rORMod.OrderInLayer;
            }
        }

        for (int i = 0; i < tranform.childCount; i++)
        {
            Transform child = tranform.GetChild(i);

            renderOrderHelper(child, name);
        }
    }
}
