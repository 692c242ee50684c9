// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: colour, material and raycast state; the mesh is built only on request.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        protected Graphic() { }

        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public virtual void SetNativeSize() { }

        // Builds the mesh Unity would send to the canvas into the given helper: a quad over the rect, then each
        // IMeshModifier on the object in order.
        public void PopulateMesh(VertexHelper vh)
        {
            OnPopulateMesh(vh);
            foreach (IMeshModifier modifier in GetComponents<IMeshModifier>()) modifier.ModifyMesh(vh);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            RectTransform rt = rectTransform;
            Rect r = rt == null ? new Rect(0, 0, 0, 0) : rt.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
