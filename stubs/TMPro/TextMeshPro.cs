// Stand-in for TextMesh Pro's TMPro.TextMeshPro: world-space text; its sorting order and layer go to its renderer when it has one.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
        int sortingOrderValue;
        string sortingLayerNameValue = "Default";

        public int sortingOrder
        {
            get { Renderer r = GetComponent<Renderer>(); return r != null ? r.sortingOrder : sortingOrderValue; }
            set { sortingOrderValue = value; Renderer r = GetComponent<Renderer>(); if (r != null) r.sortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { Renderer r = GetComponent<Renderer>(); return r != null ? r.sortingLayerName : sortingLayerNameValue; }
            set { sortingLayerNameValue = value; Renderer r = GetComponent<Renderer>(); if (r != null) r.sortingLayerName = value; }
        }
    }
}
